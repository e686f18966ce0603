/*
 * Base for combatants, holding HP, armor, experience and level, and driving their UI. The Hp
 * setter clamps the value, updates the label and slider, and reports a death to GameManager. A
 * player at 0 means defeat, and an enemy at 0 means victory. TakeDamage spends armor before HP,
 * TakeHeal and LevelUp go through the same setter, and DOTween shakes give feedback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class Entity : MonoBehaviour
{
    [SerializeField]
    private string entityName = "Entity";
    [SerializeField]
    private int maxHp = 20;
    [SerializeField]
    private int hp = 20;
    [SerializeField]
    private int level = 1;
    [SerializeField]
    private int maxExp = 10;
    [SerializeField]
    private int armor = 0;
    [SerializeField]
    private int exp = 0;
    [SerializeField]
    private int numDices = 2;
    
    [SerializeField]
    protected TMPro.TextMeshPro nameTmp;
    [SerializeField]
    protected TMPro.TextMeshPro hpTmp;
    [SerializeField]
    protected GameObject hpBar;
    
    [SerializeField]
    public GameObject portrait;
    [SerializeField]
    public GameObject info;

    private Slider _hpBarSlider;

    protected void Awake()
    {
        // Replaces any inspector value with the first TextMeshPro child, so the HP label must come
        // first in the hierarchy.
        hpTmp = GetComponentInChildren<TMPro.TextMeshPro>();
        if (!hpTmp) Debug.LogWarning("TMP not found in Enemy");
        nameTmp.text = entityName;
        _hpBarSlider = hpBar.GetComponent<Slider>();
    }

    bool IsPlayer()
    {
        return this is Player;
    }
    bool IsEnemy()
    {
        return this is Enemy;
    }

    public int Hp
    {
        get => hp;
        set
        {
            // Clamps the value to 0 through maxHp and sets the slider as a fraction; for example,
            // 15 of 20 gives 0.75.
            hp = Math.Min(Math.Max(value, 0), maxHp);
            hpTmp.text = "HP:" + hp.ToString();
            _hpBarSlider.value = (float)hp / maxHp;
            if (hp == 0)
            {
                if (IsPlayer())
                {
                    GameManager.Instance.Defeat();
                }
                else if (IsEnemy())
                {
                    GameManager.Instance.Victory();
                }
            }
        }
    }

    public int Exp
    {
        get => exp;
        set
        {
            exp = value;
            // LevelUp subtracts maxExp through this property. For example, at level 1 with maxExp
            // 10, setting exp to 12 gives level 2, exp 2, maxExp 20, maxHp +5 and full HP.
            if (exp >= maxExp) LevelUp();
        }
    }

    public int Armor
    {
        get => armor;
        set => armor = Math.Max(value, 0);
    }

    public int NumDices {
        get => numDices;
        set => numDices = Math.Max(value, 0);
    }

    public void TakeDamage(int damage)
    {
        // Armor absorbs damage first. For example, armor 3 against damage 5 goes to -2, so 2
        // reaches HP and armor becomes 0.
        if (armor > 0)
        {
            armor -= damage;
            if (armor < 0)
            {
                damage = -armor;
                armor = 0;
            }
            else
            {
                damage = 0;
            }
        }
        // Goes through the Hp setter, so the result is clamped and a drop to 0 ends the fight.
        Hp -= damage;
        portrait.transform.DOShakeRotation(.2f, new Vector3(0,0,9), 1000, 25, true);
        portrait.transform.DOShakePosition(.2f, .5f, 1000, 90, false, true);
        
        
        if (IsEnemy())
        {
            // Enemies need both an AudioArray and an AudioSource. The int Random.Range excludes
            // the length, so any clip index can be chosen.
            var audioClips = GetComponent<AudioArray>().audioClips;
            GetComponent<AudioSource>().clip = audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
            GetComponent<AudioSource>().Play();
        }
    }

    public void ResetArmor()
    {
        Armor = 0;
    }

    public void GainArmor(int armor)
    {
        // The parameter hides the field, so this adds to the current armor through the property,
        // which keeps it at or above 0.
        Armor += armor;
        
        transform.DOShakeScale(0.3f, new Vector3(0.2f, 0.2f, 0), 2000, 90, true);
}

    public void TakeHeal(int heal)
    {
        // For example, hp 18 with maxHp 20 healed by 5 stops at 20.
        Hp += heal;
        
        transform.DOShakeScale(0.3f, new Vector3(0.2f, 0.2f, 0), 2000, 90, true);
    }

    private void LevelUp()
    {
        level++;
        Exp = Exp - maxExp;
        maxExp = level * 10;
        maxHp += 5;
        Hp = maxHp;
        
        transform.DOShakeScale(0.3f, new Vector3(0.2f, 0.2f, 0), 2000, 90, true);
    }
}
