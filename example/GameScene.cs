// The game's scene and prefabs, which Unity would load from its own asset files, built in code under
// the object names that the scripts look up. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ActionType = Enemy.EnemyAction.ActionType;

public static class GameScene
{
    public const string Name = "Main";

    /// <summary>The inactive holder of the prefabs, so that they never run themselves.</summary>
    public static GameObject Prefabs { get; private set; }

    public static void Build()
    {
        Engine.Layers[6] = "Ability";
        var camera = Make("Main Camera", null, 0, 0);
        camera.AddComponent<Camera>();
        Prefabs = Make("Prefabs", null, 0, 0);
        Prefabs.SetActive(false);

        var background = Make("Background", null, 0, 0);
        for (int z = 0; z <= 10; z += 5) Make("Layer " + z, background.transform, 0, 0, z).AddComponent<SpriteRenderer>();
        Serialize(background.AddComponent<Parallaxizer>(), ("observer", camera.transform));

        var game = Make("Game", null, 0, 0);
        var manager = game.AddComponent<GameManager>();
        var menu = game.AddComponent<StartMenu>();
        game.AddComponent<FramerateCustom>();
        Animate(game, "PrepareGame").enabled = false;

        var start = MakeButton("Start Button", -7, -4.2f, "Start", menu.StartGameButton);
        start.AddComponent<PlaySoundOnClick>();
        start.AddComponent<AudioSource>().clip = new AudioClip { name = "Click" };
        var title = Text("Title", null, 0, 4.3f, "Dice & Cards").transform;
        Serialize(title.gameObject.AddComponent<LazyShaker>(), ("transforms", new List<Transform> { title }));

        manager.player = Combatant<Player>("Player", null, -6, 0.5f, "Hero", 100);
        manager.enemy = Foe(null, 6, 3, "Slime", 130, (ActionType.Damage, 12), (ActionType.Damage, 20),
            (ActionType.Block, 8), (ActionType.Heal, 10));
        manager.slots = Enumerable.Range(0, 6).Select(i => Make("Slot " + (i + 1), null, -5 + 2 * i, -2.5f)).ToArray();
        var shop = Make("Shop", null, 0, 10);
        var diceArea = Make("Dice Area", null, 0, 2);
        diceArea.AddComponent<BoxCollider2D>().size = new Vector2(6, 2);
        manager.endTurnButton = MakeButton("End Turn", 7, -7, "End Turn", manager.EndTurnButton);

        var dice = Make("Dice", Prefabs.transform, 0, 0);
        dice.tag = "Dice";
        Make("Sprite", dice.transform, 0, 0).AddComponent<SpriteRenderer>();
        Text("Value", dice.transform, 0, 0, "");
        dice.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        Serialize(dice.AddComponent<Dice>(), ("spriteArray", Enumerable.Range(1, 6).Select(i => new Sprite()).ToArray()));
        manager.dicePrefab = dice;
        manager.playersTurnSplash = Splash("Player Turn", "Your turn");
        manager.enemysTurnSplash = Splash("Enemy Turn", "Enemy turn");
        manager.victoryPrefab = Splash("Victory", "Victory!");

        Serialize(manager, ("shopMenu", shop), ("diceArea", diceArea),
            ("shopSlots", Enumerable.Range(0, 3).Select(i => Make("Shop Slot " + (i + 1), shop.transform, -3 + 3 * i, 0)).ToArray()),
            ("startingAbilitiesCommon", new[]
            {
                Card<AbilityDamage>("Damage", "Strike", "Deal [X] damage", 1, 0),
                Card<AbilityReroll>("Reroll", "Reroll", "Reroll a [X]", 1, 0),
                Card<AbilitySplit>("Split", "Split", "Split a [X] in two", 1, 0),
                Card<AbilityDuplicate>("Duplicate", "Twin", "Copy a [X]", 1, 0),
            }),
            ("startingAbilitiesRare", new[]
            {
                Card<AbilityAccumulate>("Accumulate", "Charge", "Add [X]; at 10 deal 20, interrupt", -1, 1, a =>
                {
                    a.abilityType = Ability.AbilityType.Accumulate;
                    a.hasDiceRequirement = a.interruptEnemy = true;
                    a.requiredAmount = 10;
                }),
                Card<AbilityValueTrigger>("Sixes", "Sixes", "Each 6 rolled deals 5", 2, 1, a =>
                {
                    a.abilityType = Ability.AbilityType.Triggered;
                    a.triggerValue = 6;
                    a.triggerEffectValue = 5;
                }),
                Card<AbilityValueTrigger>("Pairs", "Pairs", "A pair rolled heals 4", 1, 1, a =>
                {
                    a.abilityType = Ability.AbilityType.Triggered;
                    a.triggerType = AbilityValueTrigger.TriggerType.Duplicate;
                    a.triggerEffect = AbilityValueTrigger.TriggerEffect.Heal;
                    a.triggerEffectValue = 4;
                }),
            }),
            ("enemyPool", new[]
            {
                manager.enemy.gameObject,
                Foe(Prefabs.transform, 6, 8, "Golem", 150, (ActionType.Damage, 15), (ActionType.Block, 12), (ActionType.Heal, 8)).gameObject,
                Foe(Prefabs.transform, 6, 8, "Dragon", 200, (ActionType.Damage, 25), (ActionType.Damage, 10), (ActionType.Block, 15)).gameObject,
            }));
    }

    static T Combatant<T>(string name, Transform parent, float x, float y, string title, int maxHp) where T : Entity
    {
        var root = Make(name, parent, x, y);
        var hp = Text("HP", root.transform, 0, 0.5f, "HP:" + maxHp);
        var nameText = Text("Name", root.transform, 0, 1, "");
        var bar = Make("HP Bar", root.transform, 0, 0.2f);
        bar.AddComponent<Slider>().value = 1;
        var entity = root.AddComponent<T>();
        entity.portrait = Make("Portrait", root.transform, name == "Player" ? -4 : 6, 0);
        entity.portrait.AddComponent<SpriteRenderer>();
        entity.info = Make("Info", root.transform, 0, -0.5f);
        return Serialize(entity, ("entityName", title), ("maxHp", maxHp), ("hp", maxHp), ("nameTmp", nameText),
            ("hpTmp", hp), ("hpBar", bar));
    }

    static Enemy Foe(Transform parent, float x, float y, string title, int maxHp, params (ActionType type, int value)[] pool)
    {
        var enemy = Combatant<Enemy>("Enemy", parent, x, y, title, maxHp);
        enemy.telegraph = Text("Telegraph", enemy.transform, 0, -1, "");
        enemy.portrait.SetActive(false);
        enemy.gameObject.AddComponent<AudioSource>();
        enemy.gameObject.AddComponent<AudioArray>().audioClips =
            new[] { new AudioClip { name = title + " Hit 1" }, new AudioClip { name = title + " Hit 2" } };
        enemy.ActionPool = pool.Select(a => new Enemy.EnemyAction { actionType = a.type, actionValue = a.value }).ToArray();
        return enemy;
    }

    static GameObject Card<T>(string name, string title, string text, int uses, int rarity, Action<T> setUp = null) where T : Ability
    {
        var card = Make(name, Prefabs.transform, 0, 0);
        card.layer = 6;
        Text("Description", card.transform, 0, -0.3f, "");
        Text("Title", card.transform, 0, 0.6f, "");
        Text("Uses", card.transform, 0, -0.75f, "Uses [1]");
        Make("Rare Icon", card.transform, 0.6f, 0.7f).AddComponent<SpriteRenderer>();
        Make("Panel Sprite", card.transform, 0, 0).AddComponent<SpriteRenderer>();
        var slot = Make("DiceSlotInner", card.transform, 0, 0.1f);
        slot.AddComponent<SpriteRenderer>();
        Text("Requirement Text", slot.transform, 0, 0, "");
        card.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.8f);
        var ability = card.AddComponent<T>();
        ability.titleText = title;
        ability.abilityText = text;
        ability.usesPerTurn = uses;
        ability.rarity = rarity;
        setUp?.Invoke(ability);
        return card;
    }

    static GameObject Splash(string name, string text)
    {
        var splash = Text(name, Prefabs.transform, 0, 0, text).gameObject;
        Animate(splash, "Despawn");
        splash.AddComponent<Despawner>();
        return splash;
    }

    static Animator Animate(GameObject target, string animationEvent)
    {
        var animator = target.AddComponent<Animator>();
        animator.events = new[] { animationEvent };
        return animator;
    }

    static GameObject MakeButton(string name, float x, float y, string label, Action press)
    {
        var button = Text(name, null, x, y, label).gameObject;
        button.AddComponent<BoxCollider2D>().size = new Vector2(2, 0.8f);
        var script = button.AddComponent<Button>();
        script.pressEvent = new UnityEvent();
        script.pressEvent.AddListener(press);
        return button;
    }

    static TextMeshPro Text(string name, Transform parent, float x, float y, string text)
    {
        var tmp = Make(name, parent, x, y).AddComponent<TextMeshPro>();
        tmp.text = text;
        return tmp;
    }

    static GameObject Make(string name, Transform parent, float x, float y, float z = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    /// <summary>Sets serialized fields, private ones too, the way Unity's loader does.</summary>
    static T Serialize<T>(T component, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            for (var t = component.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                {
                    f.SetValue(component, value);
                    break;
                }
        return component;
    }
}
