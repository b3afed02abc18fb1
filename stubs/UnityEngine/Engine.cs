// Stand-in for the Unity engine's player loop (UnityEngine): frames, lifecycle messages, coroutines,
// Invoke, destruction, scene loading, prefabs and the 2D trigger pass. Own code, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static bool building, inFrame;
        static int pendingScene = -1;

        /// <summary>Exceptions thrown by game code inside engine calls (also printed), since the last Reset.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static event Action Ticked;
        internal static event Action Resetting;

        public static void Frame()
        {
            if (inFrame)
                return;
            inFrame = true;
            try
            {
                ProcessDoomed();
                Time.Advance();
                GameObject[] gos = objects.ToArray();
                foreach (MonoBehaviour mb in Behaviours(gos))
                    if (mb.live && !mb.started)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
                // The loop itself sends only Start and Update; Unity also sends FixedUpdate and
                // LateUpdate, which no step of this frame calls.
                foreach (MonoBehaviour mb in Behaviours(gos))
                    if (mb.live && mb.started)
                        Send(mb, "Update");
                RunCoroutines(false);
                foreach (var i in invokes.ToArray())
                    if (i.due <= Time.now + 1e-9)
                    {
                        invokes.Remove(i);
                        if (!i.owner.destroyed)
                            Send(i.owner, i.method);
                    }
                if (Ticked != null)
                    foreach (Action a in Ticked.GetInvocationList())
                        Guard(a);
                // Trigger messages come after Update, coroutines and Invoke here, whereas Unity
                // sends them from its physics step, which runs before Update.
                Triggers();
                RunCoroutines(true);
                ProcessDoomed();
            }
            finally
            {
                inFrame = false;
                Input.down.Clear();
            }
            if (pendingScene >= 0)
                LoadScene(pendingScene);
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds * 30f - 1e-4); n > 0; n--)
                Frame();
        }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        public static void RegisterPrefab(string name, GameObject prefab)
        {
            prefab.prefab = true;
            prefabs[name] = prefab;
            Resources.PrefabRegistered(name, prefab);
        }

        public static GameObject Prefab(string name) { return name != null && prefabs.TryGetValue(name, out GameObject go) ? go : null; }

        /// <summary>True for a registered prefab and everything under it (no lifecycle there).</summary>
        public static bool IsPrefab(GameObject go) { return go.transform.root.gameObject.prefab; }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            scenes.Clear();
            prefabs.Clear();
            invokes.Clear();
            coroutines.Clear();
            doomed.Clear();
            touching.Clear();
            Errors.Clear();
            building = inFrame = false;
            pendingScene = -1;
            Resources.Clear();
            Time.Reset();
            Input.down.Clear();
            Application.quitRequested = false;
            Debug.logger.logEnabled = true;
            PlayerPrefs.Reset();
            Random.InitState(Environment.TickCount);
            Resetting?.Invoke();
        }

        // Sends a message to every MonoBehaviour of every active object (OnApplicationQuit, the host's pause, Photon's callbacks).
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours(objects.ToArray()))
                Send(mb, message, args);
        }

        internal static void LoadScene(int index)
        {
            if (inFrame)
            {
                pendingScene = index;
                return;
            }
            pendingScene = -1;
            if (!scenes.TryGetValue(index, out Action build))
            {
                Report(new ArgumentException("Scene " + index + " is not registered"));
                return;
            }
            ProcessDoomed();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy && !go.prefab)
                    DestroyNow(go);
            Resources.EnsureLoaded();
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToArray())
                if (IsLive(go))
                    Refresh(go, false);
        }

        // ---- lifecycle ----

        internal static bool IsLive(GameObject go) { return !go.destroyed && go.activeInHierarchy && !IsPrefab(go); }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject[] gos)
        {
            foreach (GameObject go in gos)
                if (IsLive(go))
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed && !go.destroyed)
                            yield return mb;
        }

        /// <summary>Brings the behaviours of go (and its tree when deep) in line with its state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject go, bool deep)
        {
            if (building || go.destroyed || IsPrefab(go))
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                    continue;
                if (go.activeInHierarchy && !mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                bool want = go.activeInHierarchy && mb.enabled && !mb.destroyed;
                if (want && !mb.live)
                {
                    mb.live = true;
                    Send(mb, "OnEnable");
                }
                else if (!want && mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                }
            }
            if (!go.activeInHierarchy)
                StopCoroutines(co => co.owner.go == go);
            if (deep)
                foreach (Transform t in go.transform.children.ToArray())
                    Refresh(t.gameObject, true);
        }

        public static void Report(Exception e)
        {
            Errors.Add(e);
            Console.WriteLine(e);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        /// <summary>A message method: the class chain is searched from the most derived class, private ones too.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo found))
                return found;
            MethodInfo parameterless = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethod)
                    {
                        int n = m.GetParameters().Length;
                        if (n == argc && found == null)
                            found = m;
                        else if (n == 0 && parameterless == null)
                            parameterless = m;
                    }
            return methods[(type, name, argc)] = found ?? parameterless;
        }

        internal static void Send(Object target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null)
                return;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool deep)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            if (go is T self)
                list.Add(self);
            foreach (Component c in go.components)
                if (c is T t)
                    list.Add(t);
            if (deep)
                foreach (Transform child in go.transform.children)
                    Collect(child.gameObject, list, includeInactive, true);
        }

        // ---- Instantiate: copy of a GameObject tree, serialized fields copied, references inside the tree remapped ----

        internal static GameObject Clone(GameObject original, Transform parent, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(original, map);
            foreach (var pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            root.name = original.name + "(Clone)";
            root.transform.SetParentRaw(parent);
            place?.Invoke(root.transform);
            Refresh(root, true);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = src.tag;
            copy.layer = src.layer;
            copy.active = src.activeSelf;
            map[src] = copy;
            map[src.transform] = copy.transform;
            for (int i = 1; i < src.components.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(src.components[i].GetType(), true);
                copy.Attach(c);
                map[src.components[i]] = c;
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, map).transform.SetParentRaw(copy.transform);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map));
        }

        /// <summary>What the engine's serializer gives a new component or asset: "" for strings, empty arrays and lists, new serializable objects.</summary>
        internal static void SerializedDefaults(object o)
        {
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t))
                    continue;
                if (t == typeof(string))
                    f.SetValue(o, "");
                else if (t.IsArray)
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsClass)
                    f.SetValue(o, Activator.CreateInstance(t, true));
            }
        }

        static List<FieldInfo> SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out List<FieldInfo> list))
                return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Copyable(f.FieldType))
                        list.Add(f);
            return serialized[type] = list;
        }

        static bool Copyable(Type t)
        {
            if (t.IsArray)
                return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Copyable(t.GetGenericArguments()[0]);
            // Any struct counts as copyable here, while Unity serializes only its built-in value
            // types and structs marked [Serializable]. Arrays of arrays and lists of lists also
            // pass through this recursion, though Unity does not serialize them.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System.");
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case string _:
                    return v;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList l:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l)
                        list.Add(Remap(x, map));
                    return list;
            }
            if (v.GetType().IsValueType)
                return v;
            object copy = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, copy, map);
            return copy;
        }

        // ---- destruction ----

        // Destroy takes effect at the end of the frame, as in the engine.
        internal static void Destroy(GameObject go)
        {
            if (go != null)
                doomed.Add(go);
        }

        static void ProcessDoomed()
        {
            GameObject[] due = doomed.ToArray();
            doomed.Clear();
            foreach (GameObject go in due)
                DestroyNow(go);
        }

        static void DestroyNow(GameObject go)
        {
            if (go == null)
                return;
            var tree = new List<MonoBehaviour>();
            Collect(go, tree, true, true);
            foreach (MonoBehaviour mb in tree)
                if (mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                }
            foreach (MonoBehaviour mb in tree)
                if (mb.awoken)
                    Send(mb, "OnDestroy");
            var all = new List<Component>();
            Collect(go, all, true, true);
            foreach (Component c in all)
                c.destroyed = c.go.destroyed = true;
            go.transform.SetParentRaw(null);
            objects.RemoveAll(g => g.destroyed);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            // An inactive owner gives null silently here, whereas Unity logs an error that the
            // coroutine couldn't be started because the game object is inactive.
            if (!owner.go.activeInHierarchy)
                return null;
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
                if (match(co))
                    co.done = true;
        }

        static void Step(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds w)
                    co.resumeAt = Time.now + w.seconds;
                else if (y is WaitForEndOfFrame)
                    co.endOfFrame = true;
                else if (y is Coroutine other)
                    co.waitFor = other;
                else if (y is IEnumerator sub)
                {
                    co.stack.Push(sub);
                    continue;
                }
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
                    co.done = true;
                else if (endOfFrame)
                {
                    if (co.endOfFrame)
                    {
                        co.endOfFrame = false;
                        Step(co);
                    }
                }
                else if (!co.endOfFrame && co.steppedFrame != Time.frameCount && Time.now >= co.resumeAt - 1e-9 && (co.waitFor == null || co.waitFor.done))
                {
                    co.waitFor = null;
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        // ---- 2D triggers: every enabled collider against every other, box/circle at transform.position + offset ----

        static void Triggers()
        {
            var cols = new List<Collider2D>();
            foreach (GameObject go in objects.ToArray())
                if (IsLive(go))
                    foreach (Component c in go.components)
                        if (c is Collider2D col && col.enabled)
                            cols.Add(col);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (!Related(a.transform, b.transform) && !Related(b.transform, a.transform) && Collider2D.Overlap(a, b))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var p in now)
            {
                string message = touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Tell(p.Item1, p.Item2, message);
                Tell(p.Item2, p.Item1, message);
            }
            foreach (var p in touching)
                if (!now.Contains(p))
                {
                    Tell(p.Item1, p.Item2, "OnTriggerExit2D");
                    Tell(p.Item2, p.Item1, "OnTriggerExit2D");
                }
            touching = now;
        }

        /// <summary>True when a is b or one of its ancestors (colliders of one body do not trigger each other).</summary>
        static bool Related(Transform a, Transform b)
        {
            for (Transform t = b; t != null; t = t.parent)
                if (t == a)
                    return true;
            return false;
        }

        static void Tell(Collider2D to, Collider2D other, string message)
        {
            if (to.destroyed || !IsLive(to.gameObject))
                return;
            foreach (Component c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    Send(mb, message, other);
        }
    }
}
