// The host's part: builds the scene, runs the frames and turns typed commands (one a line, # starts a
// comment) into mouse and key input: show, down X Y, move X Y, up, key K, wait S.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Engine.Register(GameScene.Name, GameScene.Build);
Engine.Start(GameScene.Name);
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        switch (words[0])
        {
            case "show": Show(); break;
            case "down": Engine.Press(Number(1), Number(2)); break;
            case "move": Engine.Move(Number(1), Number(2)); break;
            case "up": Engine.Release(); break;
            case "key": Engine.ReleaseKey(words[1]); break;
            case "wait": Engine.Wait(Number(1)); break;
            default: throw new FormatException();
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("Commands: show | down X Y | move X Y | up | key K | wait S");
    }

    float Number(int i) => float.Parse(words[i]);
}

/// <summary>Prints each active text on screen, and the entities' portraits, with their positions.</summary>
static void Show()
{
    Console.WriteLine("-- time " + Time.time.ToString("0.00"));
    foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMeshPro>())
        Print(text.transform, ": " + text.text + (text.color.a < 1 ? " (dimmed)" : ""));
    foreach (var entity in UnityEngine.Object.FindObjectsOfType<Entity>())
        if (entity.portrait.activeInHierarchy) Print(entity.portrait.transform, "");
}

static void Print(Transform t, string text)
{
    var p = t.position;
    if (Math.Abs(p.x) <= 9 && Math.Abs(p.y) <= 5.5f) Console.WriteLine($"{t.name} ({p.x:0.##}, {p.y:0.##}){text}");
}
