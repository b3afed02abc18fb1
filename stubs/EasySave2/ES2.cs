// Stand-in for Easy Save 2 (ES2): tagged entries kept as JSON files in Application.persistentDataPath, written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public static class ES2
{
    const string DefaultTag = "default";

    // Fields only, [NonSerialized] ones left out; references to engine objects (assets) are left out.
    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers =
            {
                ti =>
                {
                    if (ti.Kind != JsonTypeInfoKind.Object)
                        return;
                    for (int i = ti.Properties.Count - 1; i >= 0; i--)
                    {
                        FieldInfo f = ti.Properties[i].AttributeProvider as FieldInfo;
                        if (f == null || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                            ti.Properties.RemoveAt(i);
                    }
                }
            }
        }
    };

    // "file?key=value&...&tag=T": the file's full path and the tag (null when none is given).
    static string Parse(string path, out string tag)
    {
        tag = null;
        int q = path.IndexOf('?');
        if (q >= 0)
        {
            foreach (string pair in path.Substring(q + 1).Split('&'))
            {
                // Only tag is read from the query; other parameters that Easy Save 2 honours, such
                // as encrypt or password, are ignored here.
                if (pair.StartsWith("tag="))
                    tag = pair.Substring(4);
            }
            path = path.Substring(0, q);
        }
        return Path.Combine(Application.persistentDataPath, path);
    }

    // A missing or empty file holds no entries.
    static JsonObject Read(string file)
    {
        string text = File.Exists(file) ? File.ReadAllText(file) : "";
        return text.Length > 0 ? JsonNode.Parse(text).AsObject() : null;
    }

    public static void Save<T>(T param, string path)
    {
        string tag;
        string file = Parse(path, out tag);
        JsonObject entries = Read(file) ?? new JsonObject();
        entries[tag ?? DefaultTag] = JsonSerializer.SerializeToNode(param, param == null ? typeof(T) : param.GetType(), options);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, entries.ToJsonString());
    }

    // The game names the element type: ES2.Save<int>(array, path).
    public static void Save<T>(T[] param, string path)
    {
        Save<T[]>(param, path);
    }

    public static T Load<T>(string path)
    {
        string tag;
        string file = Parse(path, out tag);
        JsonObject entries = Read(file);
        JsonNode node;
        if (entries == null || !entries.TryGetPropertyValue(tag ?? DefaultTag, out node))
            throw new Exception("Load failed: no tag \"" + (tag ?? DefaultTag) + "\" in " + file);
        return node == null ? default(T) : node.Deserialize<T>(options);
    }

    public static List<T> LoadList<T>(string path)
    {
        return Load<List<T>>(path);
    }

    public static T[] LoadArray<T>(string path)
    {
        return Load<T[]>(path);
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path)
    {
        return Load<Dictionary<TKey, TValue>>(path);
    }

    public static bool Exists(string path)
    {
        string tag;
        string file = Parse(path, out tag);
        if (tag == null)
            return File.Exists(file);
        JsonObject entries = Read(file);
        return entries != null && entries.ContainsKey(tag);
    }

    public static void Delete(string path)
    {
        string tag;
        string file = Parse(path, out tag);
        if (tag == null)
        {
            File.Delete(file);
            return;
        }
        JsonObject entries = Read(file);
        if (entries != null && entries.Remove(tag))
            File.WriteAllText(file, entries.ToJsonString());
    }

    public static void SaveRaw(byte[] bytes, string path)
    {
        string tag;
        string file = Parse(path, out tag);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, bytes);
    }

    public static byte[] LoadRaw(string path)
    {
        string tag;
        return File.ReadAllBytes(Parse(path, out tag));
    }
}
