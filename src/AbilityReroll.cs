/*
 * Swaps a consumed die for a new one with a different random face.
 */
using UnityEngine;

public class AbilityReroll : Ability
{
    protected override void ExecuteAbility(Dice dice)
    {
        base.ExecuteAbility(dice);
        int newValue = dice.diceValue;
        // Random.Range with int bounds excludes the maximum, so this redraws from 1 to 6 until the
        // value differs from the old face.
        while (newValue == dice.diceValue)
        {
            newValue = Random.Range(1, 7);
        }

        Debug.Log("Create new dice with value:" + newValue.ToString());
        GameManager.Instance.SpawnNewDice(newValue);
    }
}
