// Stand-in for the Unity engine's Resources (UnityEngine), written from the game's calls.
// The game's data assets come from <app dir>/Resources/assets.json: [{"type","name","fields"}, ...].
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static List<ScriptableObject> assets;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        static readonly List<(string name, Action<object> set)> prefabRefs = new List<(string, Action<object>)>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            EnsureLoaded();
            // The whole path is matched against a registered prefab name, then an assets.json
            // name, so a path with folders finds only an entry named with those folders; Unity
            // resolves the path under the project's Resources folders.
            GameObject prefab = Engine.Prefab(path);
            if (prefab != null && type.IsAssignableFrom(typeof(GameObject)))
                return prefab;
            return Find(path, type);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            EnsureLoaded();
            var list = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
                Engine.Collect(go, list, true, false);
            list.AddRange(assets.OfType<T>());
            return list.ToArray();
        }

        internal static void Clear()
        {
            assets = null;
            sprites.Clear();
            prefabRefs.Clear();
        }

        internal static void PrefabRegistered(string name, GameObject prefab)
        {
            foreach (var r in prefabRefs)
                if (r.name == name)
                    r.set(prefab);
        }

        static Object Find(string name, Type type) { return assets.FirstOrDefault(a => a.name == name && type.IsInstanceOfType(a)); }

        internal static void EnsureLoaded()
        {
            if (assets != null)
                return;
            assets = new List<ScriptableObject>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "assets.json");
            if (!File.Exists(path))
                return;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
            var loaded = new List<(ScriptableObject so, JsonElement e)>();
            foreach (JsonElement e in doc.RootElement.EnumerateArray())
            {
                try
                {
                    var so = (ScriptableObject)Activator.CreateInstance(FindType(e.GetProperty("type").GetString()), true);
                    so.name = e.GetProperty("name").GetString();
                    assets.Add(so);
                    loaded.Add((so, e));
                }
                catch (Exception x) { Engine.Report(x); }
            }
            foreach (var (so, e) in loaded)
            {
                try
                {
                    if (e.TryGetProperty("fields", out JsonElement fields))
                        Fill(so, fields);
                    // A Sprite field still null gets a sprite named after the asset itself; Unity
                    // leaves an unset reference null.
                    foreach (FieldInfo f in Fields(so.GetType()))
                        if (f.FieldType == typeof(Sprite) && f.GetValue(so) == null)
                            f.SetValue(so, SpriteNamed(so.name));
                    Engine.SerializedDefaults(so);
                }
                catch (Exception x) { Engine.Report(new FormatException("assets.json: " + so.name + ": " + x.Message, x)); }
            }
            foreach (var (so, _) in loaded)
            {
                Engine.Send(so, "Awake");
                Engine.Send(so, "OnEnable");
            }
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found))
                return found;
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                if (pass == 1)
                    foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                        try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
                Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
                found = all.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            }
            return types[name] = found ?? throw new TypeLoadException("assets.json: no type " + name);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    yield return f;
        }

        static void Fill(object target, JsonElement fields)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = Fields(target.GetType()).FirstOrDefault(x => x.Name == p.Name);
                if (f == null)
                    Console.WriteLine("assets.json: " + target.GetType().Name + " has no field " + p.Name);
                else
                    f.SetValue(target, Value(p.Value, f.FieldType, v => f.SetValue(target, v)));
            }
        }

        /// <summary>The JSON value as type t; set is used later for prefabs registered after the load.</summary>
        static object Value(JsonElement e, Type t, Action<object> set)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return null;
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.GetBoolean();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
                return Convert.ChangeType(e.GetDouble(), t);
            if (t == typeof(Sprite))
                return SpriteNamed(e.GetString());
            if (t == typeof(GameObject))
            {
                string name = e.GetString();
                prefabRefs.Add((name, set));
                return Engine.Prefab(name);
            }
            if (typeof(Object).IsAssignableFrom(t))
                return Find(e.GetString(), t);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.EnumerateArray().ToList();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    int k = i;
                    object v = Value(items[i], et, x => list[k] = x);
                    if (t.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                MethodInfo op = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t
                    && (m.GetParameters()[0].ParameterType.IsPrimitive || m.GetParameters()[0].ParameterType == typeof(string)));
                if (op != null)
                    return op.Invoke(null, new[] { Value(e, op.GetParameters()[0].ParameterType, null) });
            }
            object obj = Activator.CreateInstance(t, true);
            Fill(obj, e);
            return obj;
        }

        static Sprite SpriteNamed(string name)
        {
            // Sprites made here carry only a name and no texture, while a sprite Unity loads has
            // its texture.
            if (!sprites.TryGetValue(name, out Sprite s))
                sprites[name] = s = new Sprite { name = name };
            return s;
        }
    }
}
