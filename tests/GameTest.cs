using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as a new process would: a new save folder, the game's statics as at load, the example's scene.</summary>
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
        Engine.Reset();
        foreach (var (field, value) in statics)
            field.SetValue(null, value);
        Scene.Start();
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

    /// <summary>Runs host commands, as typed into the example.</summary>
    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Host.Run(line);
    }

    protected static T Find<T>(string name) where T : Component => Host.Find(name).GetComponent<T>();

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}
