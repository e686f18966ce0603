/*
 * Deals damage to the enemy equal to the consumed die's value.
 */
using UnityEngine;

public class AbilityDamage : Ability
{
    protected override void ExecuteAbility(Dice dice)
    {
        base.ExecuteAbility(dice);
        GameManager.Instance.enemy.TakeDamage(dice.diceValue);
    }
}
