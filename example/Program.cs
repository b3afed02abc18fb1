// The host's part: builds the scene (Scene.cs), starts it as scene 0 and runs the engine loop on typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Run(line) || Application.quitRequested)
                break;
        }
    }
}

/// <summary>Runs the commands of the host; tests call it as the example does.</summary>
public static class Host
{
    /// <summary>Runs one command line; false once quit.</summary>
    public static bool Run(string line)
    {
        string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0)
            return true;
        try
        {
            switch (p[0])
            {
                case "call": Call(p[1], p[2], p.Skip(3).ToArray()); break;
                case "set": Set(p[1], p[2], string.Join(" ", p.Skip(3))); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1])); Engine.Frame(); break;
                case "pause": Engine.Broadcast("OnApplicationPause", p[1] == "on"); Engine.Frame(); break;
                case "wait": Engine.Run(float.Parse(p[1], CultureInfo.InvariantCulture)); break;
                case "screen": Console.Write(Screen()); break;
                case "quit": Application.Quit(); return false;
                default: Console.WriteLine("unknown command: " + p[0]); break;
            }
        }
        catch (Exception e)
        {
            Engine.Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
        }
        return true;
    }

    /// <summary>The GameObject of that name, active or not.</summary>
    public static GameObject Find(string name)
    {
        GameObject go = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name && !Engine.IsPrefab(g));
        if (go == null)
            throw new ArgumentException("no object " + name);
        return go;
    }

    static (Component, string) Member(string obj, string member)
    {
        int dot = member.LastIndexOf('.');
        string type = member.Substring(0, dot);
        Component c = Find(obj).GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == type);
        if (c == null)
            throw new ArgumentException(obj + " has no " + type);
        return (c, member.Substring(dot + 1));
    }

    static void Call(string obj, string member, string[] args)
    {
        var (c, name) = Member(obj, member);
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .First(x => x.Name == name && x.GetParameters().Count(q => !q.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        ParameterInfo[] ps = m.GetParameters();
        object[] values = ps.Select((q, i) => i < args.Length ? Convert(args[i], q.ParameterType) : q.DefaultValue).ToArray();
        m.Invoke(c, values);
        Engine.Frame();
    }

    static void Set(string obj, string member, string value)
    {
        var (c, name) = Member(obj, member);
        FieldInfo f = c.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        f.SetValue(c, Convert(value, f.FieldType));
    }

    static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
        if (t == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
        if (t == typeof(bool)) return bool.Parse(s);
        if (t.IsEnum) return Enum.Parse(t, s);
        if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return Resources.Load(s, t);
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    /// <summary>What is shown: the active texts, images and sprites by object path, the player's position and the last sound played.</summary>
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            foreach (var t in go.GetComponents<TMPro.TextMeshProUGUI>()) if (t.enabled && t.text != "") sb.AppendLine(Path(go.transform) + ": \"" + t.text + "\"");
            foreach (var t in go.GetComponents<TMPro.TextMeshPro>()) if (t.enabled && t.text != "") sb.AppendLine(Path(go.transform) + ": \"" + t.text + "\"");
            foreach (var t in go.GetComponents<TextMesh>()) if (t.text != "") sb.AppendLine(Path(go.transform) + ": \"" + t.text + "\"");
            foreach (var i in go.GetComponents<UnityEngine.UI.Image>()) if (i.enabled && i.sprite != null) sb.AppendLine(Path(go.transform) + ": [" + i.sprite.name + "]");
            foreach (var r in go.GetComponents<SpriteRenderer>()) if (r.enabled && r.sprite != null) sb.AppendLine(Path(go.transform) + ": <" + r.sprite.name + "> at " + go.transform.position);
        }
        GameController gc = UnityEngine.Object.FindObjectOfType<GameController>();
        if (gc != null && gc.player != null)
            sb.AppendLine("player at " + gc.player.transform.position);
        if (InAudio.LastPlayed != null)
            sb.AppendLine("last sound " + InAudio.LastPlayed);
        return sb.ToString();
    }
}
