/*
 * Runs a turn-based dice battle as a phase state machine. Assigning CurrentPhase stops every
 * running coroutine on this component and starts the routine for the new phase. Each routine ends
 * by assigning the next phase, so control flows Shop → LevelIntro → Player → Enemy → Player.
 * Victory and Defeat interrupt this loop from outside. Victory opens a shop, spawns the next enemy
 * from enemyPool and returns to LevelIntro. Abilities sit as the first child of each slot and are
 * reached only through SendMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Menu has no routine in the setter, so assigning it only stores the value.
    /// </summary>
    public enum Phases
    {
        Menu,
        Shop,
        LevelIntro,
        Player,
        Enemy,
        Victory,
        Defeat
    }

    /// <summary>
    /// Set in Awake and read through Instance.
    /// </summary>
    private static GameManager _instance;
    public Dice heldDice;
    public GameObject dicePrefab;
    public int heldDiceValue;
    public Enemy enemy;
    public Player player;
    public Phases currentPhase;
    public GameObject victoryPrefab;
    [SerializeField] GameObject victoryMenu;
    [SerializeField] GameObject victoryEXPSlider;
    [SerializeField] GameObject victoryTMP;
    /// <summary>
    /// Only the first child of each slot counts as its ability for SendMessageToAbilities.
    /// </summary>
    [SerializeField] public GameObject[] slots;
    [SerializeField] GameObject shopMenu;
    [SerializeField] GameObject[] shopSlots;
    /// <summary>
    /// The shop routines set this to true and then poll it every frame until other code sets it
    /// back to false.
    /// </summary>
    [FormerlySerializedAs("shopMenuPicked")] public bool isShopping;
    [SerializeField] GameObject[] startingAbilitiesRare;
    [SerializeField] GameObject[] startingAbilitiesCommon;
    [SerializeField] GameObject[] enemyPool;
    public GameObject endTurnButton;
    public GameObject playersTurnSplash;
    public GameObject enemysTurnSplash;
    [SerializeField] GameObject diceArea;
    /// <summary>
    /// Indexes enemyPool. It starts at 0 and grows by one per victory, so the first victory spawns
    /// enemyPool[1].
    /// </summary>
    int gameLevel;


    public Phases CurrentPhase
    {
        get => currentPhase;
        // Each branch calls StopAllCoroutines, which also stops the routine doing the assignment.
        // For that reason, routines assign the phase only as their last step. Assigning the
        // current phase again restarts its routine.
        set
        {
            currentPhase = value;
            #region CurrentPhaseRoutines

            if (currentPhase == Phases.Shop)
            {
                StopAllCoroutines();
                StartCoroutine(ShopRoutine(0));
            }

            if (currentPhase == Phases.Enemy)
            {
                StopAllCoroutines();
                StartCoroutine(EnemyRoutine());
            }

            if (currentPhase == Phases.Player)
            {
                StopAllCoroutines();
                StartCoroutine(PlayerRoutine());
            }

            if (currentPhase == Phases.Victory)
            {
                StopAllCoroutines();
                StartCoroutine(VictoryRoutine());
            }

            if (currentPhase == Phases.Defeat)
            {
                StopAllCoroutines();
                StartCoroutine(DefeatRoutine());
            }

            if (currentPhase == Phases.LevelIntro)
            {
                StopAllCoroutines();
                StartCoroutine(LevelIntroRoutine());
            }

            #endregion
        }
    }

    public static GameManager Instance => _instance;

    /// <summary>
    /// Waits 1.4 s in total, slides the enemy info, portrait and end-turn button into view, then
    /// hands the turn to the player.
    /// </summary>
    IEnumerator LevelIntroRoutine()
    {
        yield return new WaitForSeconds(0.7f);
        yield return new WaitForSeconds(0.7f);
        enemy.info.transform.DOMoveY(-1.3f, 0.7f).SetEase(Ease.OutQuart);
        enemy.portrait.SetActive(true);
        enemy.portrait.transform.DOMoveX(-4.5f, 0.7f).SetEase(Ease.OutQuart);
        endTurnButton.transform.DOMoveY(-4.15f, 0.7f).SetEase(Ease.OutQuart);
        CurrentPhase = Phases.Player;
    }

    IEnumerator VictoryRoutine()
    {
        // PlayerRoutine spawns NumDices dice, so each victory adds one die to every later player
        // turn.
        player.NumDices++;
        // Shakes this manager's own transform for half a second.
        transform.DOShakeRotation(.5f, new Vector3(0, 0, 90), 1000, 25);
        transform.DOShakePosition(.5f, 1, 1000, 90);
        yield return new WaitForSeconds(.5f);
        Instantiate(victoryPrefab);
        // From here until the reassignment below, the enemy field points at a destroyed object.
        DestroyImmediate(enemy.gameObject);
        yield return new WaitForSeconds(.5f);
        yield return new WaitForSeconds(.5f);
        isShopping = true;
        shopMenu.transform.DOMoveY(0, 0.5f).SetEase(Ease.OutQuart);
        // The post-victory shop offers common abilities only, in a single round.
        var abilities = Helper.PickRandomItems(startingAbilitiesCommon, 3);
        
        for (int i = 0; i < shopSlots.Length; i++)
        {
            var ability = Instantiate(abilities[i], shopSlots[i].transform);
            ability.transform.position = shopSlots[i].transform.position;
            ability.GetComponent<Ability>().isInShop = true;
        }
        while (isShopping)
        {
            yield return null;
        }
        shopMenu.transform.DOMoveY(10, 0.5f).SetEase(Ease.OutQuart);
        yield return new WaitForSeconds(.2f);
        // Destroys whatever offer is still the first child of each slot, so the next shop starts
        // empty.
        foreach (var shopSlot in shopSlots)
        {
            if (shopSlot.transform.childCount > 0)
            {
                DestroyImmediate(shopSlot.transform.GetChild(0).gameObject);
            }
        }
        yield return null;
        gameLevel++;
        // Instantiating the Enemy component clones its whole GameObject and returns the Enemy on
        // the copy. After the first victory, gameLevel is 1.
        enemy = Instantiate(enemyPool[gameLevel].GetComponent<Enemy>());
        enemy.transform.DOMoveY(3, 0.7f).SetEase(Ease.OutQuart);
        yield return new WaitForSeconds(0.7f);
        CurrentPhase = Phases.LevelIntro;
    }

    /// <summary>
    /// Reloads the active scene one frame later. The new scene's GameManager then replaces this one
    /// in Awake.
    /// </summary>
    IEnumerator DefeatRoutine()
    {
        yield return null;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Sends UpkeepEvent to the slotted abilities, then spawns NumDices dice 0.1 s apart. The turn
    /// ends only through EndTurnButton.
    /// </summary>
    IEnumerator PlayerRoutine()
    {
        Instantiate(playersTurnSplash);

        yield return new WaitForSeconds(0.5f);
        SendMessageToAbilities(slots, "UpkeepEvent", 0);

        for (int i = 0; i < player.NumDices; i++) // Activate dice in hand
        {
            yield return new WaitForSeconds(.1f);
            // The integer Random.Range excludes its maximum, so each die rolls 1 to 6.
            SpawnNewDice(Random.Range(1, 7));
        }
    }


    /// <summary>
    /// The setter always passes 0, which gives two rounds: round 0 offers common abilities and
    /// round 1 offers rare ones. Any other level runs a single common round.
    /// </summary>
    IEnumerator ShopRoutine(int level)
    {
        int rep = 1;
        if (level == 0)
        {
            yield return new WaitForSeconds(.2f);
            player.portrait.transform.DOMoveX(-6, 0.7f).SetEase(Ease.OutQuart);
            rep = 2;
        }
        for (int i = 0; i < rep; i++)
        {
            yield return new WaitForSeconds(.5f);
            isShopping = true;
            shopMenu.transform.DOMoveY(-0.5f, 0.5f).SetEase(Ease.OutQuart);
            Debug.Log("ShopRoutine:Level" + level);
            var abilities = Helper.PickRandomItems(startingAbilitiesCommon, 3);
            if (i == 1)
            {
                abilities = Helper.PickRandomItems(startingAbilitiesRare, 3);
            }
            // Assumes shopSlots.Length is at most three, the size of abilities.
            for (int j = 0; j < shopSlots.Length; j++)
            {
                var ability = Instantiate(abilities[j], shopSlots[j].transform);
                ability.transform.position = shopSlots[j].transform.position;
                ability.GetComponent<Ability>().isInShop = true;
            }
            while (isShopping)
            {
                yield return null;
            }
            shopMenu.transform.DOMoveY(10, 0.5f).SetEase(Ease.OutQuart);

            yield return new WaitForSeconds(.2f);
            foreach (var shopSlot in shopSlots)
            {
                if (shopSlot.transform.childCount > 0)
                {
                    DestroyImmediate(shopSlot.transform.GetChild(0).gameObject);
                }
            }
        }

        //Load Level
        CurrentPhase = Phases.LevelIntro;
    }

    /// <summary>
    /// Despawns the player's dice, resets the enemy's armor, then plays each planned action with a
    /// 1.6 s pause. It then plans the next actions and returns the turn to the player.
    /// </summary>
    IEnumerator EnemyRoutine()
    {
        Instantiate(enemysTurnSplash);
        
        yield return new WaitForSeconds(1);

        
        GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
        foreach (var diceObject in dices)
        {
            diceObject.GetComponent<Dice>().Despawn();
        }
        yield return new WaitForSeconds(1f);

        enemy.ResetArmor();
        foreach (Enemy.EnemyAction action in enemy.enemyActions)
        {
            switch (action.actionType)
            {
                case Enemy.EnemyAction.ActionType.Damage:
                    player.TakeDamage(action.actionValue);
                    yield return new WaitForSeconds(1.6f);
                    break;
                case Enemy.EnemyAction.ActionType.Block:
                    enemy.GainArmor(action.actionValue);
                    yield return new WaitForSeconds(1.6f);
                    break;
                case Enemy.EnemyAction.ActionType.Heal:
                    enemy.TakeHeal(action.actionValue);
                    yield return new WaitForSeconds(1.6f);
                    break;
                // Compliment has no effect and no pause.
                case Enemy.EnemyAction.ActionType.Compliment:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        enemy.GenerateActions();
        CurrentPhase = Phases.Player;
    }

    /// <summary>
    /// The Player-phase check means a click during another phase does not restart EnemyRoutine.
    /// </summary>
    public void EndTurnButton()
    {
        if (CurrentPhase == Phases.Player)
        {
            Debug.Log("GameManager: EndTurnButton");
            CurrentPhase = Phases.Enemy;
        }
    }

    private void Awake()
    {
        // After a scene reload the new instance, which holds the new scene's objects, replaces the
        // one that DontDestroyOnLoad kept.
        if (_instance != null && _instance != this)
        {
            Destroy(_instance.gameObject);
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // PrepareGame later overwrites this with 100.
        player.Hp = 20;
    }

    /// <summary>
    /// Sets starting HP for both sides and enters Shop, which runs ShopRoutine(0).
    /// </summary>
    public void PrepareGame()
    {
        enemy.Hp = 130;
        player.Hp = 100;
        CurrentPhase = Phases.Shop;
    }

    /// <summary>
    /// Places the die at a random point inside diceArea, then sends the rolled value to every
    /// slotted ability as TriggerValueEvent. That message is sent even if the instantiation check
    /// fails.
    /// </summary>
    public void SpawnNewDice(int value)
    {
        GameObject dice = Instantiate(dicePrefab, Vector3.zero, Quaternion.identity);
        if (dice)
        {
            Dice diceComponent = dice.GetComponent<Dice>();
            diceComponent.Init(value);
            var worldPoint = GetRandomPointInBox(diceArea.GetComponent<BoxCollider2D>());
            diceComponent.transform.position = worldPoint;
        }

        SendMessageToAbilities(slots, "TriggerValueEvent", value);
    }

    void Update()
    {
        // The S key spawns an extra random die, and the X key deals 1000 damage to the enemy.
        if (Input.GetKeyUp("s"))
        {
            SpawnNewDice(Random.Range(1, 7));
        }
        if (Input.GetKeyUp("x"))
        {
            enemy.TakeDamage(1000);
        }
        // Every pair of dice closer than one unit is pushed apart, a little more each frame.
        Dice[] dices = FindObjectsOfType<Dice>();
        for (int i = 0; i < dices.Length; i++)
        {
            for (int j = i + 1; j < dices.Length; j++)
            {
                Vector3 currentDistance = dices[i].transform.position - dices[j].transform.position;
                float currentDistanceMagnitude = currentDistance.magnitude;
                if (currentDistanceMagnitude < 1)
                {
                    // For dice 0.6 apart, the push is 5 × 0.4 = 2 units per second, applied in
                    // opposite directions, and it falls to zero at distance 1. Dice at the same
                    // position have a zero direction, so they get no push.
                    Vector3 repulsionVector = currentDistance.normalized * 5 * (1 - currentDistanceMagnitude);
                    dices[i].transform.position += repulsionVector * Time.deltaTime;
                    dices[j].transform.position -= repulsionVector * Time.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Centres the point on the collider's transform position and spans the collider's unscaled
    /// size.
    /// </summary>
    static Vector2 GetRandomPointInBox(BoxCollider2D boxCollider)
    {
        Vector2 boxSize = boxCollider.size;
        Vector2 randomPointInBox = new Vector2(
            Random.Range(-boxSize.x / 2, boxSize.x / 2),
            Random.Range(-boxSize.y / 2, boxSize.y / 2)
        );
        return boxCollider.transform.position + new Vector3(randomPointInBox.x, randomPointInBox.y, 0);
    }

    /// <summary>
    /// Dice are despawned before the phase change, so none remain for the next routine.
    /// </summary>
    public void Defeat()
    {
        DespawnAllDice();
        CurrentPhase = Phases.Defeat;
    }

    private void DespawnAllDice()
    {
        GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
        foreach (var diceObject in dices)
        {
            diceObject.GetComponent<Dice>().Despawn();
        }
    }

    public void Victory()
    {
        DespawnAllDice();
        CurrentPhase = Phases.Victory;
    }

    /// <summary>
    /// Empty slots are skipped. DontRequireReceiver lets abilities without the named method ignore
    /// the message.
    /// </summary>
    public void SendMessageToAbilities(GameObject[] slots, string message, object value)
    {
        foreach (GameObject slot in slots)
        {
            if (slot.transform.childCount > 0)
            {
                Transform ability = slot.transform.GetChild(0);
                if (ability != null)
                {
                    ability.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
