/*
 * Collects dice values on a counter and fires once the total reaches requiredAmount. It then deals
 * abilityValue damage and can also interrupt the enemy.
 */
using TMPro;
using UnityEngine;

public class AbilityAccumulate : Ability
{
    public int abilityValue = 20;
    public int requiredAmount;
    private int currentCount;
    public bool interruptEnemy = false;

    protected override void Awake()
    {
        base.Awake();
        // The requirement label shows how much is still needed, starting at the full amount.
        requirementText.text = requiredAmount.ToString();
    }

    protected override void ExecuteAbility(Dice dice)
    {
        base.ExecuteAbility(dice);
        currentCount += dice.diceValue;
        // For example, with requiredAmount 10, the dice 4, 4 and 5 leave 6, then 2, then reach 13,
        // which fires. The count resets to 0, so the extra 3 is lost.
        if (currentCount >= requiredAmount)
        {
            currentCount = 0;
            Debug.Log("TRIGGER ABILITY");
            GameManager.Instance.enemy.TakeDamage(abilityValue);
            if (interruptEnemy) GameManager.Instance.enemy.Interrupted();
        }

        requirementText.text = (requiredAmount - currentCount).ToString();
    }
}
