/*
 * A draggable die with a face value from 1 to 6. Init sets the value, label and sprite. While the
 * die is dragged, the first overlapping collider on the "Ability" layer gets UpdateVisual with the
 * die's value. On release, that ability is asked to consume the die, and a consumed die is
 * destroyed. GameManager.heldDiceValue mirrors the value while dragging and returns to 0 on
 * release.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Dice : MonoBehaviour
{
    private TMPro.TextMeshPro diceValueTMP;
    public int diceValue;
    [SerializeField]
    private Sprite[] spriteArray;

    void Awake()
    {
        diceValueTMP = GetComponentInChildren<TMPro.TextMeshPro>();
    }

    public void Init(int value)
    {
        // Looked up again because Init can run before Awake on a freshly spawned die.
        diceValueTMP = GetComponentInChildren<TMPro.TextMeshPro>();

        diceValue = value;

        diceValueTMP.text = diceValue.ToString();
        // Face N uses spriteArray[N-1], so value 1 maps to index 0, and the array needs an entry
        // for each face used.
        GetComponentInChildren<SpriteRenderer>().sprite = spriteArray[value-1];
        Debug.Log("INIT DICE");
    }

    void OnMouseDown()
    {
        transform.DOShakeScale(0.2f, new Vector3(0.5f, 0.5f, 0), 400, 40, true, ShakeRandomnessMode.Harmonic);
    }

    void OnMouseDrag()
    {
        GameManager.Instance.heldDiceValue = diceValue;
        Vector2 mouseOffset =
            Camera.main.ScreenToWorldPoint(Input.mousePosition) -
            transform.position;
        transform.Translate(mouseOffset);

        // Check if dice is overlapping with any ability
        var diceCollider = GetComponent<Collider2D>();
        ContactFilter2D contactFilter = new ContactFilter2D();
        contactFilter.SetLayerMask(LayerMask.GetMask("Ability"));
        contactFilter.useLayerMask = true;
        List<Collider2D> results = new List<Collider2D>();
        // OverlapCollider fills results with colliders that pass the Ability layer filter; only
        // the first is used.
        int count = diceCollider.OverlapCollider(contactFilter, results);
        if (count > 0)
        {
            var ability = results[0].GetComponent<Ability>();
            if (ability)
            {
                // The flag this sets makes that ability's next Update keep the hovered text.
                ability.UpdateVisual(this.diceValue);
            }
        }
    }

    void OnMouseUp()
    {
        // Cleared before the drop check, so it reads 0 whether or not the die is consumed.
        GameManager.Instance.heldDiceValue = 0;
        // Check if dice is overlapping with any ability
        var diceCollider = GetComponent<Collider2D>();
        ContactFilter2D contactFilter = new ContactFilter2D();
        contactFilter.SetLayerMask(LayerMask.GetMask("Ability"));
        contactFilter.useLayerMask = true;
        List<Collider2D> results = new List<Collider2D>();
        int count = diceCollider.OverlapCollider(contactFilter, results);
        if (count > 0)
        {
            var ability = results[0].GetComponent<Ability>();
            if (ability)
            {
                Debug.Log(ability);
                // On rejection, the die stays where it was dropped.
                bool isConsumed = ability.ConsumeDice(this);
                if (isConsumed)
                {
                    Debug.Log("Dice Consumed");
                    Despawn();
                }
                else
                {
                    Debug.Log("Dice Rejected");
                }
            }
        }
    }

    public void Despawn()
    {
        // Deactivating first hides the die and takes its collider out of play at once, before the
        // deferred Destroy runs.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
