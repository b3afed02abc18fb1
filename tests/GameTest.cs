using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as a new process would: a new save folder, no backend or language set, the game's statics as at load, the example's scene.</summary>
public abstract class GameTest : IDisposable
{
    static List<(FieldInfo field, object value)> statics;
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        statics ??= typeof(GameController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
        Environment.SetEnvironmentVariable("GAME_DATA", dir);
        Environment.SetEnvironmentVariable("GAME_BACKEND", null);
        Environment.SetEnvironmentVariable("GAME_LANG", null);
        Relaunch();
    }

    /// <summary>Starts the game again on the same save folder, as the next launch.</summary>
    protected void Relaunch()
    {
        Engine.Reset();
        foreach (var (field, value) in statics)
            field.SetValue(null, value);
        Scene.Start();
    }

    protected static GameController Game => GameController.instance;
    protected static InventoryManager Inv => Game.hud.inventory;
    protected static string Message => Game.hud.message.text.text;
    protected static string Text(string name) => Find<TMPro.TextMeshProUGUI>(name).text;
    protected static ItemAsset Item(string name) => Resources.Load<ItemAsset>(name);
    protected static string Tag(string tag) => Definitions.m_CharacterSavePath + "&tag=" + tag;
    protected static bool Has(string item, int quantity = 1) => Inv.HaveItems(Item(item).id, quantity);

    /// <summary>Runs host commands, as typed into the example.</summary>
    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Host.Run(line);
    }

    /// <summary>Runs host commands and returns what they printed.</summary>
    protected static string Printed(params string[] lines)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { Run(lines); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    protected string Log => File.ReadAllText(Path.Combine(dir, "analytics.log"));

    protected static T Find<T>(string name) where T : Component => Host.Find(name).GetComponent<T>();

    /// <summary>Creates a hero on the character screen.</summary>
    protected static void NewHero(string nickname = "Ann") => Run("call CharacterCreate CharacterCreateController.SetNickname " + nickname,
        "call CharacterCreate CharacterCreateController.Create");

    /// <summary>Creates a hero and starts a single player game in town.</summary>
    protected static void EnterTown()
    {
        NewHero();
        Run("call NetworkManager NetworkManager.Singleplayer", "wait 1");
    }

    protected static void Give(string item, int quantity) => Run($"call Inventory InventoryManager.AddToInventory {item} {quantity}");

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}
