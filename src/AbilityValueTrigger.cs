/*
 * Applies a fixed damage or heal effect when a reported dice value matches triggerValue, or when
 * any two dice on the board share a value. The mode depends on triggerType. TriggerValueEvent is
 * the entry point, and it consumes this card's uses directly.
 */
using System;
using UnityEngine;

public class AbilityValueTrigger : Ability
{
    public enum TriggerEffect
    {
        Damage,
        Heal
    }

    public enum TriggerType
    {
        SingleValueMatch,
        Duplicate
    }

    [Range(1, 6)] public int triggerValue = 1;
    public int triggerEffectValue = 1;
    public TriggerEffect triggerEffect;
    public TriggerType triggerType;

    public void TriggerValueEvent(int diceValue)
    {
        // A count of -1 never reaches 0 and is never decremented below, so that mode keeps firing.
        if (usesPerTurn == 0) return;
        if (triggerType == TriggerType.SingleValueMatch)
        {
            if (diceValue == triggerValue)
            {
                ExecuteTriggerEffect();
                if (usesPerTurn != -1) usesPerTurn--;
            }
        }

        if (triggerType == TriggerType.Duplicate)
        {
            // Checks every active object tagged "Dice", not only the reported value.
            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Dice");
            if (FindDuplicates(gameObjects))
            {
                ExecuteTriggerEffect();
                if (usesPerTurn != -1) usesPerTurn--;
            }
        }
    }

    void ExecuteTriggerEffect()
    {
        switch (triggerEffect)
        {
            case TriggerEffect.Damage:
                GameManager.Instance.enemy.TakeDamage(triggerEffectValue);
                break;
            case TriggerEffect.Heal:
                GameManager.Instance.player.TakeHeal(triggerEffectValue);
                break;
            default:
                // Only reachable if triggerEffect holds a value outside the two named effects.
                throw new ArgumentOutOfRangeException();
        }
    }

    bool FindDuplicates(GameObject[] array)
    {
        bool duplicatesFound = false;
        // Compares every pair once. It returns true if any two dice share a value, and logs each
        // matching pair.
        for (int i = 0; i < array.Length; i++)
        {
            for (int j = i + 1; j < array.Length; j++)
            {
                if (array[i].GetComponent<Dice>().diceValue == array[j].GetComponent<Dice>().diceValue)
                {
                    Debug.Log("Duplicate found: " + array[i]);
                    duplicatesFound = true;
                }
            }
        }

        return duplicatesFound;
    }
}
