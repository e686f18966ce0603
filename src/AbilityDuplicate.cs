/*
 * Turns one consumed die into two new dice of the same value, without the base shake.
 */
using UnityEngine;

public class AbilityDuplicate : Ability
{
    protected override void ExecuteAbility(Dice dice)
    {
        GameManager.Instance.SpawnNewDice(dice.diceValue);
        GameManager.Instance.SpawnNewDice(dice.diceValue);
    }
}
