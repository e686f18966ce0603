/*
 * Plays the game scene end to end through the engine's frame loop, pointer and key input, and
 * checks the outcome through object state, TextMeshPro texts and the captured console log. xUnit
 * builds a new instance for each test, and its constructor registers and starts the scene and runs
 * one frame, so every test begins on the title screen. PlayersTurn clicks through the start button
 * and both shops to reach the player's phase. Place, Die and Drop then set up a card and dice
 * directly and act on them. Parallel runs are switched off because Console and Engine are static
 * and shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using ActionType = Enemy.EnemyAction.ActionType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scene that the example builds, through the frame loop, the mouse and the keys.</summary>
public class GameTests
{
    /// <summary>
    /// Receives everything the game writes to Console, so tests can search it for lines such as
    /// "Dice Rejected" or "Sound: Click".
    /// </summary>
    readonly StringWriter _log = new StringWriter();
    static GameManager Game => GameManager.Instance;

    public GameTests()
    {
        // Redirected before the scene starts, so that output from building and from the first
        // frame also lands in the log.
        Console.SetOut(_log);
        Engine.Register(GameScene.Name, GameScene.Build);
        Engine.Start(GameScene.Name);
        // One step lets the new objects run their first frame, and the tests expect
        // GameManager.Instance and its player to be ready after it.
        Engine.Step();
    }

    static void Click(float x, float y)
    {
        // A click is a press and a release at the same point, with no frame in between.
        Engine.Press(x, y);
        Engine.Release();
    }

    static void Click(Component target) => Click(target.transform.position.x, target.transform.position.y);

    static void Drop(Component die, Component target)
    {
        // The press lands on the die and the move goes to the target, so the game sees a drag that
        // ends over the target.
        Engine.Press(die.transform.position.x, die.transform.position.y);
        Engine.Move(target.transform.position.x, target.transform.position.y);
        Engine.Release();
    }

    /// <summary>
    /// Bought cards have isInShop cleared and drop out of this list.
    /// </summary>
    static Ability[] ShopCards() => Object.FindObjectsOfType<Ability>().Where(a => a.isInShop).ToArray();
    static Dice[] AllDice() => Object.FindObjectsOfType<Dice>();
    /// <summary>
    /// Throws if the named child is missing, which fails the test.
    /// </summary>
    static string Text(Component parent, string child) => parent.transform.Find(child).GetComponent<TextMeshPro>().text;

    static void PlayersTurn()
    {
        // The tests click (-7, -4.2) as the start button. Then they buy the first card of the
        // common shop and an Accumulate card from the second shop, with waits long enough for the
        // game to reach the player's phase.
        Click(-7, -4.2f);
        Engine.Wait(1.5f);
        Click(ShopCards()[0]);
        Engine.Wait(1.5f);
        Click(ShopCards().First(c => c is AbilityAccumulate));
        Engine.Wait(3);
    }

    /// <summary>Puts a fresh card of the prefab into the last slot, as the shop does.</summary>
    static Ability Place(string prefab, int slot = 5)
    {
        var holder = Game.slots[slot].transform;
        // Destroyed at once rather than at the end of the frame, so the slot holds only the new
        // card.
        if (holder.childCount > 0) Object.DestroyImmediate(holder.GetChild(0).gameObject);
        var card = Object.Instantiate(GameScene.Prefabs.transform.Find(prefab).gameObject, holder).GetComponent<Ability>();
        card.transform.position = holder.position;
        // Cleared so that the card is handled as already owned, not as a card for sale.
        card.isInShop = false;
        return card;
    }

    static Dice Die(int value)
    {
        Game.SpawnNewDice(value);
        // Relies on the newly spawned die being the last one that FindObjectsOfType returns.
        return AllDice().Last();
    }

    static int[] Spawned(Action act)
    {
        var before = AllDice();
        act();
        // Except keeps only dice created by the action that still exist afterwards, so a die a
        // card consumes is never counted.
        return AllDice().Except(before).Select(d => d.diceValue).ToArray();
    }

    [Fact]
    public void StartButtonPreparesTheGameAndOpensTheCommonShop()
    {
        // The title screen shows HP:20, and the start button raises the player to 100 and the
        // enemy to 130.
        Assert.Equal("HP:20", Text(Game.player, "HP"));
        Click(-7, -4.2f);
        Engine.Wait(1.5f);
        Assert.Contains("StartGame!", _log.ToString());
        Assert.Equal(("HP:100", "HP:130"), (Text(Game.player, "HP"), Text(Game.enemy, "HP")));
        Assert.Equal(3, ShopCards().Length);
        Assert.All(ShopCards(), card =>
        {
            // Common cards have rarity 0 and sit at y = -0.5, and with no die their description
            // shows [0].
            Assert.Equal((0, -0.5f), (card.rarity, card.transform.position.y));
            Assert.Contains("[0]", Text(card, "Description"));
            Assert.Equal("Uses [1]", Text(card, "Uses"));
        });
    }

    [Fact]
    public void BuyingFromBothShopsLeadsThroughTheLevelIntroToThePlayersTurn()
    {
        Click(-7, -4.2f);
        Engine.Wait(1.5f);
        var bought = ShopCards()[0];
        Click(bought);
        // Buying one card closes the first shop at once and parents the card to a slot at that
        // slot's x.
        Assert.False(bought.isInShop || Game.isShopping);
        Assert.Contains(bought.transform.parent.gameObject, Game.slots);
        Assert.Equal(bought.transform.parent.position.x, bought.transform.position.x);
        Engine.Wait(1.5f);
        // After the wait a second shop offers three cards of rarity 1.
        Assert.Equal(new[] { 1, 1, 1 }, ShopCards().Select(c => c.rarity));
        Click(ShopCards()[0]);
        Engine.Wait(3);
        Assert.Equal(GameManager.Phases.Player, Game.CurrentPhase);
        Assert.True(Game.enemy.portrait.activeSelf);
        Assert.Equal((-4.5f, -4.15f), (Game.enemy.portrait.transform.position.x, Game.endTurnButton.transform.position.y));
        Assert.Equal(2, AllDice().Length);
        // The turn begins with two dice, each rolled from 1 to 6.
        Assert.All(AllDice(), d => Assert.InRange(int.Parse(Text(d, "Value")), 1, 6));
    }

    [Fact]
    public void ACardTakesADieWhileItsRuleAllowsAndPreviewsAHeldOne()
    {
        PlayersTurn();
        var card = Place("Damage");
        // The card now refuses a 5, yet while the 5 is held over it the description still previews
        // "Deal [5] damage". On release the die is rejected and stays where it was dropped.
        card.accept5 = false;
        var five = Die(5);
        Engine.Press(five.transform.position.x, five.transform.position.y);
        Engine.Move(5, -2.5f);
        Assert.Equal("Deal [5] damage", Text(card, "Description"));
        Engine.Release();
        Assert.True(five);
        Assert.Equal(5, five.transform.position.x);
        var four = Die(4);
        // The 4 is accepted and consumed, uses fall from 1 to 0 and the panel turns half
        // transparent. The 3 is then rejected, so the log holds two rejections.
        Drop(four, card);
        Assert.False(four);
        Assert.Equal("Uses [0]", Text(card, "Uses"));
        Assert.Equal(0.5f, card.transform.Find("Panel Sprite").GetComponent<SpriteRenderer>().color.a);
        var three = Die(3);
        Drop(three, card);
        Assert.True(three);
        Assert.Equal(2, Regex.Matches(_log.ToString(), "Dice Rejected").Count);
    }

    [Fact]
    public void DamageDuplicateRerollAndSplitCards()
    {
        PlayersTurn();
        Game.enemy.Armor = 2;
        // Armor 2 absorbs 2 of the 6, so the enemy goes from 130 to 126 HP and 0 armor.
        Drop(Die(6), Place("Damage"));
        Assert.Equal((126, 0), (Game.enemy.Hp, Game.enemy.Armor));
        // Duplicate turns a 3 into two 3s, and Reroll gives one die that is not 4. Split breaks 5
        // into parts from 1 to 4 summing to 5, and leaves a 1 as a single 1.
        Assert.Equal(new[] { 3, 3 }, Spawned(() => Drop(Die(3), Place("Duplicate"))));
        Assert.NotEqual(4, Assert.Single(Spawned(() => Drop(Die(4), Place("Reroll")))));
        var parts = Spawned(() => Drop(Die(5), Place("Split")));
        Assert.Equal(5, parts.Sum());
        Assert.All(parts, p => Assert.InRange(p, 1, 4));
        Assert.Equal(new[] { 1 }, Spawned(() => Drop(Die(1), Place("Split"))));
    }

    [Fact]
    public void AccumulateDealsItsValueAtTheRequirementAndInterrupts()
    {
        PlayersTurn();
        var card = Place("Accumulate");
        var requirement = card.transform.Find("DiceSlotInner").Find("Requirement Text").GetComponent<TextMeshPro>();
        Drop(Die(6), card);
        // After the 6 the requirement shows 4 and no damage is dealt. After the 5 the card
        // triggers, the requirement shows 10 again and the enemy drops from 130 to 110.
        Assert.Equal(("4", 130), (requirement.text, Game.enemy.Hp));
        Drop(Die(5), card);
        Assert.Contains("TRIGGER ABILITY", _log.ToString());
        Assert.Equal(("10", 110), (requirement.text, Game.enemy.Hp));
        // The interrupt leaves one planned enemy action, and the telegraph then contains exactly
        // one double space.
        Assert.Single(Game.enemy.enemyActions);
        Assert.Single(Regex.Matches(Game.enemy.telegraph.text, "  "));
    }

    [Fact]
    public void ValueTriggersFireOnMatchingNewDiceWhileTheirUsesLast()
    {
        PlayersTurn();
        Place("Sixes");
        // Each pair is a new die's value and the enemy HP expected after it. The first 6 takes 130
        // to 125, the 3 does nothing, the second 6 reaches 120 and the third 6 does nothing.
        foreach (var (value, hp) in new[] { (6, 125), (3, 125), (6, 120), (6, 120) })
        {
            Die(value);
            Assert.Equal(hp, Game.enemy.Hp);
        }
        foreach (var die in AllDice()) die.Despawn();
        // The step lets the despawned dice go before Pairs is placed.
        Engine.Step();
        Place("Pairs");
        Game.player.Hp = 50;
        // From 50 HP the second 1 heals 4 to 54, and neither 2 changes anything.
        foreach (var (value, hp) in new[] { (1, 50), (2, 50), (1, 54), (2, 54) })
        {
            Die(value);
            Assert.Equal(hp, Game.player.Hp);
        }
    }

    [Fact]
    public void ABoughtCardMovesToTheNearestSlotOrTradesPlaces()
    {
        PlayersTurn();
        // All slots are emptied, so only the two placed cards take part.
        foreach (var slot in Game.slots.Where(s => s.transform.childCount > 0))
            Object.DestroyImmediate(slot.transform.GetChild(0).gameObject);
        var first = Place("Damage", 0);
        var second = Place("Reroll", 1);
        // Pressing at (-5, -2.5) grabs the card in slot 0. Releasing near (1.3, -2.2) moves it to
        // the nearest slot, slot 3, at x = 1.
        Engine.Press(-5, -2.5f);
        Engine.Move(1.3f, -2.2f);
        Engine.Release();
        Assert.Equal(Game.slots[3].transform, first.transform.parent);
        Assert.Equal(1, first.transform.position.x);
        // Dropping onto an occupied slot swaps the cards: the first goes to slot 1 and the second
        // to slot 3 at x = 1.
        Drop(first, second);
        Assert.Contains("Swap", _log.ToString());
        Assert.Equal((Game.slots[1].transform, Game.slots[3].transform), (first.transform.parent, second.transform.parent));
        Assert.Equal(1, second.transform.position.x);
    }

    [Fact]
    public void TheEnemyTurnRunsItsPlanAndTheNextPlayerTurnRestoresUses()
    {
        PlayersTurn();
        var card = Place("Damage");
        // The 2 spends the card's only use, so "Uses [1]" at the end shows that the next player
        // turn restored it.
        Drop(Die(2), card);
        Game.enemy.Hp = 100;
        Game.enemy.Armor = 5;
        Game.player.Armor = 4;
        Game.enemy.enemyActions = new List<Enemy.EnemyAction>
        {
            new Enemy.EnemyAction { actionType = ActionType.Damage, actionValue = 15 },
            new Enemy.EnemyAction { actionType = ActionType.Block, actionValue = 8 },
            new Enemy.EnemyAction { actionType = ActionType.Heal, actionValue = 10 },
        };
        Click(Game.endTurnButton.transform);
        Assert.Contains("GameManager: EndTurnButton", _log.ToString());
        // By 2.1 s the dice are gone and the enemy's 5 armor is cleared. The 15 damage minus the
        // player's 4 armor takes the player from 100 to 89 HP.
        Engine.Wait(2.1f);
        Assert.Empty(AllDice());
        Assert.Equal((89, 0), (Game.player.Hp, Game.enemy.Armor));
        Engine.Wait(1.6f);
        // After each further 1.6 s the next action runs: Block sets armor 8, then Heal takes 100
        // to 110.
        Assert.Equal(8, Game.enemy.Armor);
        Engine.Wait(1.6f);
        Assert.Equal(110, Game.enemy.Hp);
        Engine.Wait(2.4f);
        // Back in the player's phase, a new plan of two actions is telegraphed, starting with the
        // type of the first action.
        Assert.Equal(GameManager.Phases.Player, Game.CurrentPhase);
        Assert.Equal(2, Game.enemy.enemyActions.Count);
        Assert.StartsWith(Game.enemy.enemyActions[0].actionType.ToString(), Game.enemy.telegraph.text);
        Assert.Equal(2, AllDice().Length);
        Assert.Equal("Uses [1]", Text(card, "Uses"));
    }

    [Fact]
    public void VictoryBringsTheNextEnemyAndDefeatReloadsTheScene()
    {
        PlayersTurn();
        // Releasing the x key clears the dice, and 1.7 s later a common shop of rarity 0 opens.
        Engine.ReleaseKey("x");
        Assert.Empty(AllDice());
        Engine.Wait(1.7f);
        Assert.Equal(new[] { 0, 0, 0 }, ShopCards().Select(c => c.rarity));
        Click(ShopCards()[0]);
        Engine.Wait(1.5f);
        Assert.Empty(ShopCards());
        // Buying a card ends the shop and brings the Golem, whose plan is telegraphed before three
        // dice are dealt.
        Assert.Equal("Golem", Text(Game.enemy, "Name"));
        Assert.NotEmpty(Game.enemy.telegraph.text);
        Engine.Wait(3.5f);
        Assert.Equal(3, AllDice().Length);

        var player = Game.player;
        player.Hp = 1;
        // This action has only actionValue set. Against 1 HP it destroys the player and reloads
        // the scene, leaving a single new Player at HP:20.
        Game.enemy.enemyActions = new List<Enemy.EnemyAction> { new Enemy.EnemyAction { actionValue = 5 } };
        Click(Game.endTurnButton.transform);
        Engine.Wait(2.2f);
        Assert.False(player);
        Assert.Empty(AllDice());
        Assert.Equal("HP:20", Text(Object.FindObjectsOfType<Player>().Single(), "HP"));
        Click(-7, -4.2f);
        Engine.Wait(1.5f);
        Assert.Equal(("HP:100", 3), (Text(Game.player, "HP"), ShopCards().Length));
    }

    [Fact]
    public void DebugKeysSpawnADieAndDiceTooCloseMoveApart()
    {
        PlayersTurn();
        // Releasing the s key spawns exactly one die valued from 1 to 6.
        Assert.InRange(Assert.Single(Spawned(() => Engine.ReleaseKey("s"))), 1, 6);
        var (left, right) = (Die(2), Die(3));
        left.transform.position = new Vector3(-8, -1);
        right.transform.position = new Vector3(-7.5f, -1);
        // The two dice sit only 0.5 apart, and one frame pushes each away from the other.
        Engine.Step();
        Assert.True(left.transform.position.x < -8 && right.transform.position.x > -7.5f);
    }

    [Fact]
    public void TheScenesOtherBehavioursRun()
    {
        var title = Object.FindObjectsOfType<LazyShaker>().Single().transform;
        var shaken = title.localPosition;
        // Sending OnDrawGizmosSelected to a copy of the title must not log an exception.
        Object.Instantiate(title.gameObject).SendMessage("OnDrawGizmosSelected");
        Assert.DoesNotContain("Exception", _log.ToString());
        Assert.Equal(30, Application.targetFrameRate);
        var time = Time.time;
        Engine.Step();
        // At 30 frames per second one step advances Time.time by 1/30, checked to four decimal
        // places.
        Assert.Equal(1 / 30f, Time.time - time, 4);
        Assert.NotEqual(shaken.x, title.localPosition.x);

        var far = Object.FindObjectsOfType<Parallaxizer>().Single().transform.GetChild(2);
        var before = far.position;
        Camera.main.transform.position = new Vector3(1, 0);
        Engine.Step();
        // Moving the camera shifts the Parallaxizer's third child within one frame.
        Assert.NotEqual(before.x, far.position.x);

        Click(-7, -4.2f);
        Game.enemy.TakeDamage(1);
        Assert.Contains("Sound: Click", _log.ToString());
        Assert.Contains("Sound: Slime Hit", _log.ToString());
        var splash = Object.Instantiate(Game.playersTurnSplash);
        Engine.Step();
        // The splash removes itself within one frame.
        Assert.False(splash);
    }

    [Fact]
    public void EntityArmorAbsorbsHpClampsAndExpLevelsUp()
    {
        var player = Game.player;
        player.Armor = 3;
        player.TakeDamage(5);
        // Armor 3 absorbs 3 of the 5 damage, so HP goes from 20 to 18 and the armor is used up.
        // Later, 2 damage against 5 armor leaves 3 armor and HP unchanged.
        Assert.Equal((0, 18), (player.Armor, player.Hp));
        player.Armor = 5;
        player.TakeDamage(2);
        Assert.Equal((3, 18), (player.Armor, player.Hp));
        player.Hp = 500;
        // Setting 500 shows HP:100, and healing 20 from 90 stops at 100.
        Assert.Equal("HP:100", Text(player, "HP"));
        player.Hp = 90;
        player.TakeHeal(20);
        Assert.Equal(100, player.Hp);
        player.Exp = 12;
        // Setting Exp to 12 leaves Exp at 2 and HP at 105.
        Assert.Equal((2, 105), (player.Exp, player.Hp));
    }

    [Fact]
    public void HelperPicksDistinctItemsAndRemovesOneAtRandom()
    {
        var items = new[] { 1, 2, 3, 4, 5 };
        // Three items picked from five are all distinct. An empty source, or asking for more items
        // than exist, throws ArgumentException.
        Assert.Equal(3, Helper.PickRandomItems(items, 3).Distinct().Count());
        Assert.Throws<ArgumentException>(() => Helper.PickRandomItems(new int[0], 1));
        Assert.Throws<ArgumentException>(() => Helper.PickRandomItems(items, 6));
        var list = new List<int> { 1, 2, 3 };
        Helper.RemoveRandomElement(list);
        Assert.Equal(2, list.Count);
        var empty = new List<int>();
        // Removing from an empty list throws nothing and leaves it empty.
        Helper.RemoveRandomElement(empty);
        Assert.Empty(empty);
    }
}
