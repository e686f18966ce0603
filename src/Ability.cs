/*
 * Runs an ability card that the player feeds dice into. Awake fills in the card's texts and hides
 * the child visuals that don't apply. Dice then calls UpdateVisual while hovering and ConsumeDice
 * on release. ConsumeDice runs the virtual RequirementCheck and, if it passes, the virtual
 * ExecuteAbility that subclasses override. Remaining uses live in usesPerTurn, are redrawn
 * whenever the UsesPerTurn property is set, and are restored by UpkeepEvent. The card's own mouse
 * handlers buy it from the shop into a free slot or move it between slots.
 */
using System;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class Ability : MonoBehaviour
{
    public enum AbilityType
    {
        Dice,
        Triggered,
        Activated,
        Accumulate
    }

    /// <summary>
    /// A rarity of 0 hides the "Rare Icon" child in Awake.
    /// </summary>
    [Range(0, 2)] public int rarity;

    /// <summary>
    /// A value of -1 hides the Uses label in Awake, and UpdateUsesText leaves the alpha alone for
    /// negative counts.
    /// </summary>
    public int usesPerTurn = 1;
    /// <summary>
    /// Holds the inspector value of usesPerTurn as it was at Awake, so UpkeepEvent can restore it.
    /// </summary>
    private int _usesPerTurnReset;
    public string titleText = "";
    public string abilityText = "";

    public bool hasDiceRequirement;

    public bool isInShop = true;

    /// <summary>
    /// RequirementCheck rejects a die showing face N when acceptN is false.
    /// </summary>
    public bool accept1 = true;
    public bool accept2 = true;
    public bool accept3 = true;
    public bool accept4 = true;
    public bool accept5 = true;
    public bool accept6 = true;

    public AbilityType abilityType;

    /// <summary>
    /// Set by UpdateVisual so that the next Update skips its reset to [0] once.
    /// </summary>
    private bool _diceValueUpdated;
    internal TMPro.TextMeshPro requirementText;

    /// <summary>
    /// Assigning through this property redraws the count and the alpha, which is why
    /// RequirementCheck decrements UsesPerTurn and not the field.
    /// </summary>
    public int UsesPerTurn
    {
        get => usesPerTurn;
        set
        {
            usesPerTurn = value;
            UpdateUsesText();
        }
    }

    public void UpkeepEvent(int param)
    {
        // Restores the per-turn count saved in Awake; the setter then refreshes the label.
        UsesPerTurn = _usesPerTurnReset;
    }

    protected virtual void Awake()
    {
        // save a reset value for recharges on next turn
        _usesPerTurnReset = usesPerTurn;
        // Takes the first TextMeshPro in the hierarchy, so the description must come before the
        // other text children.
        var description = GetComponentInChildren<TMPro.TextMeshPro>();
        string variableValue = "X";
        // The lazy pattern swaps each bracketed span on its own, so "Deal [n] to [m]" becomes
        // "Deal [X] to [X]".
        string replacementText = Regex.Replace(abilityText, @"\[.*?\]", "[" + variableValue + "]");
        description.text = replacementText;
        // Transform.Find returns null for a missing child name, so each of these children must
        // exist or Awake throws.
        var title = gameObject.transform.Find("Title").gameObject
            .GetComponent<TMPro.TextMeshPro>();
        var uses = gameObject.transform.Find("Uses").gameObject
            .GetComponent<TMPro.TextMeshPro>();
        var rareIcon = gameObject.transform.Find("Rare Icon").gameObject.GetComponent<SpriteRenderer>();
        var diceSlot = gameObject.transform.Find("DiceSlotInner").gameObject
            .GetComponent<SpriteRenderer>();
        requirementText = diceSlot.transform.Find("Requirement Text").GetComponent<TMPro.TextMeshPro>();

        title.text = titleText;
        if (usesPerTurn == -1)
        {
            uses.gameObject.SetActive(false);
        }

        if (abilityType == AbilityType.Triggered)
        {
            diceSlot.gameObject.SetActive(false);
        }

        if (rarity == 0)
        {
            rareIcon.gameObject.SetActive(false);
        }

        if (!hasDiceRequirement)
        {
            requirementText.gameObject.SetActive(false);
        }

        // The brackets stay in the label, so later updates can match them again; for example,
        // "[2]" becomes "[1]".
        string replacementUsesText = Regex.Replace(uses.text, @"\[.*?\]", "[" + usesPerTurn.ToString() + "]");
        uses.text = replacementUsesText;
        UpdateUsesText();
    }

    private void UpdateUsesText()
    {
        var uses = gameObject.transform.Find("Uses").gameObject
            .GetComponent<TMPro.TextMeshPro>();

        string replacementUsesText = Regex.Replace(uses.text, @"\[.*?\]", "[" + usesPerTurn.ToString() + "]");
        uses.text = replacementUsesText;

        // An empty card drops the panel, description and uses label to half alpha.
        if (usesPerTurn == 0)
        {
            var background = gameObject.transform.Find("Panel Sprite").gameObject.GetComponent<SpriteRenderer>();

            var backgroundColor = background.color;
            backgroundColor.a = 0.5f;
            background.color = backgroundColor;

            var descriptionTextMesh = GetComponentInChildren<TMPro.TextMeshPro>();
            var descriptionColor = descriptionTextMesh.color;
            descriptionColor.a = 0.5f;
            descriptionTextMesh.color = descriptionColor;

            var usesColor = uses.color;
            usesColor.a = 0.5f;
            uses.color = usesColor;
        }

        // Any positive count restores full alpha, which is how UpkeepEvent visually recharges a
        // card.
        if (usesPerTurn > 0)
        {
            var background = gameObject.transform.Find("Panel Sprite").gameObject.GetComponent<SpriteRenderer>();

            var backgroundColor = background.color;
            backgroundColor.a = 1f;
            background.color = backgroundColor;

            var descriptionTextMesh = GetComponentInChildren<TMPro.TextMeshPro>();
            var descriptionColor = descriptionTextMesh.color;
            descriptionColor.a = 1f;
            descriptionTextMesh.color = descriptionColor;

            var usesColor = uses.color;
            usesColor.a = 1f;
            uses.color = usesColor;
        }
    }

    private void OnMouseDrag()
    {
        // Cards still in the shop can't be dragged; they are bought by releasing them instead.
        if (isInShop) return;
        Vector2 mouseOffset =
            Camera.main.ScreenToWorldPoint(Input.mousePosition) -
            transform.position;
        // Moves the card by the gap between it and the mouse's world point, so the card follows
        // the cursor.
        transform.Translate(mouseOffset);
    }

    private void OnMouseUp()
    {
        // Buy logic
        if (isInShop && GameManager.Instance.isShopping)
        {
            // Places the card in the first of six slots that exists and has no child, then clears
            // isShopping so that one shopping step buys one card.
            for (int i = 0; i < 6; i++)
            {
                var emptySlot = GameManager.Instance.slots[i];
                if (emptySlot && emptySlot.transform.childCount == 0)
                {
                    transform.SetParent(emptySlot.transform);
                    transform.position = emptySlot.transform.position;
                    isInShop = false;
                    GameManager.Instance.isShopping = false;
                    return;
                }
            }
        }

        // Swapping logic
        if (!isInShop)
        {
            // If no slot exists, closestSlot stays null and the card is left where it was dropped.
            float minDistance = float.PositiveInfinity;
            GameObject closestSlot = null;
            foreach (var slot in GameManager.Instance.slots)
            {
                float distance = Vector3.Distance(transform.position, slot.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestSlot = slot;
                }
            }

            if (closestSlot)
            {
                // The occupant moves to this card's old parent. If the nearest slot is the card's
                // own, the occupant is the card itself, and it just snaps back.
                if (closestSlot.transform.childCount != 0)
                {
                    Debug.Log("Swap");
                    closestSlot.transform.GetChild(0).position = transform.parent.position;
                    closestSlot.transform.GetChild(0).SetParent(transform.parent);
                    transform.position = closestSlot.transform.position;
                    transform.parent = closestSlot.transform;
                }
                else
                {
                    transform.position = closestSlot.transform.position;
                    transform.parent = closestSlot.transform;
                }
            }
        }
    }

    public void UpdateVisual(int diceValue)
    {
        var description = GetComponentInChildren<TMPro.TextMeshPro>();
        // Shows the hovering die's value in place of the placeholder, for example "[4]".
        string replacementText = Regex.Replace(abilityText, @"\[.*?\]", "[" + diceValue.ToString() + "]");
        description.text = replacementText;
        _diceValueUpdated = true;
    }

    // Overwrite description reset unless dice is hovering
    private void Update()
    {
        // A hover this frame leaves the hovered text shown. Otherwise, the description falls back
        // to [0].
        if (_diceValueUpdated)
        {
            _diceValueUpdated = false;
            return;
        }

        var description = GetComponentInChildren<TMPro.TextMeshPro>();
        string replacementText = Regex.Replace(abilityText, @"\[.*?\]", "[" + 0 + "]");
        description.text = replacementText;
    }

    public bool ConsumeDice(Dice dice)
    {
        // The return value tells Dice whether to destroy the die.
        var consume = RequirementCheck(dice);
        if (consume)
        {
            ExecuteAbility(dice);
            return true;
        }

        return false;
    }

    protected virtual bool RequirementCheck(Dice dice)
    {
        // A card with no uses left rejects every die.
        if (UsesPerTurn == 0)
        {
            return false;
        }

        // Values outside 1 to 6 match no case and pass this check.
        switch (dice.diceValue)
        {
            case 1:
                if (!accept1) return false;
                break;
            case 2:
                if (!accept2) return false;
                break;
            case 3:
                if (!accept3) return false;
                break;
            case 4:
                if (!accept4) return false;
                break;
            case 5:
                if (!accept5) return false;
                break;
            case 6:
                if (!accept6) return false;
                break;
        }

        // Spends one use only after all checks pass.
        UsesPerTurn--;
        return true;
    }

    protected virtual void ExecuteAbility(Dice dice)
    {
        // Shakes the card for half a second with DOTween; subclasses call this for feedback before
        // their own effect.
        transform.DOShakeRotation(.5f, new Vector3(0, 0, 12), 1000, 25, true);
        transform.DOShakePosition(.5f, 1, 1000, 90, false, true);
    }
}
