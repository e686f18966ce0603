/*
 * Splits a die into two new dice whose values sum to the original.
 */
using UnityEngine;

public class AbilitySplit : Ability
{
    protected override void ExecuteAbility(Dice dice)
    {
        base.ExecuteAbility(dice);

        int currentValue = dice.diceValue;
        // The draw is from 1 to currentValue - 1. For example, a 6 gives 1 to 5, and the second
        // die gets the remainder, 5 down to 1.
        int newValue1 = Random.Range(1, currentValue);
        int newValue2 = currentValue - newValue1;

        GameManager.Instance.SpawnNewDice(newValue1);
        GameManager.Instance.SpawnNewDice(newValue2);
    }

    protected override bool RequirementCheck(Dice dice)
    {
        // A 1 can't be split into two faces of at least 1, so it is rejected before any use is
        // spent.
        if (dice.diceValue < 2) return false;
        return base.RequirementCheck(dice);
    }
}
