/*
 * Runs the enemy's telegraphed turn plan. On Start, it picks two actions from ActionPool, stores
 * them in enemyActions and writes them as text into the telegraph label. Interrupted drops one
 * action and rewrites the label, so the label always matches the list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class Enemy : Entity
{
    [Serializable]
    public class EnemyAction
    {
        public enum ActionType
        {
            Damage,
            Block,
            Heal,
            Compliment
        }

        public ActionType actionType;
        public int actionValue;
    }

    [SerializeField]
    public List<EnemyAction> enemyActions = new List<EnemyAction>();

    protected void Start()
    {
        GenerateActions();
    }


    public void GenerateActions()
    {
        // Helper.PickRandomItems supplies the two actions from the inspector-filled ActionPool.
        EnemyAction[] newActions = Helper.PickRandomItems(ActionPool, 2);
        // The list is cleared and refilled so that each generation replaces the old plan.
        enemyActions.Clear();
        foreach (EnemyAction action in newActions)
        {
            enemyActions.Add(action);
        }

        UpdateVisual();
    }

    private void UpdateVisual()
    {
        string telegraphString = "";
        foreach (EnemyAction action in enemyActions)
        {
            switch (action.actionType)
            {
                case EnemyAction.ActionType.Damage:
                    // Produces text such as "Damage  5 ", with two spaces before the value and one
                    // after.
                    telegraphString += action.actionType.ToString() + "  " + action.actionValue.ToString() +
                                       " ";
                    break;
                case EnemyAction.ActionType.Block:
                    telegraphString += action.actionType.ToString() + "  " + action.actionValue.ToString() +
                                       " ";
                    break;
                case EnemyAction.ActionType.Heal:
                    telegraphString += action.actionType.ToString() + "  " + action.actionValue.ToString() +
                                       " ";
                    break;
                case EnemyAction.ActionType.Compliment:
                    // Uses a TextMesh Pro sprite tag and no space between name and value, for
                    // example "Compliment3 " after the icon.
                    telegraphString += "<sprite name=\"damage\">" + action.actionType.ToString() +
                                       action.actionValue.ToString() +
                                       " ";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        telegraph.text = telegraphString;
    }

    public void Interrupted()
    {
        // Removes one planned action through Helper.RemoveRandomElement, then redraws so the
        // cancelled action disappears from the telegraph.
        Helper.RemoveRandomElement(enemyActions);
        UpdateVisual();
    }
    public TMPro.TextMeshPro telegraph;
    public EnemyAction[] ActionPool;
}
