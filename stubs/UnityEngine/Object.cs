// Stand-in for the Unity engine's Object base class (UnityEngine), written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objName; }
            set { if (this is Component c) c.gameObject.name = value; else objName = value; }
        }

        public int GetInstanceID() { return id; }

        public override string ToString() { return name; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static GameObject Instantiate(GameObject original) { return Engine.Clone(original, null, null); }
        public static GameObject Instantiate(GameObject original, Transform parent) { return Engine.Clone(original, parent, null); }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, null, t => { t.position = position; t.rotation = rotation; });
        }

        public static void Destroy(GameObject obj) { Engine.Destroy(obj); }
        /// <summary>
        /// The texture is marked destroyed at once here, so it equals null right after the call;
        /// Unity destroys it after the current Update loop.
        /// </summary>
        public static void Destroy(Texture2D obj) { obj.destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root is marked for a child too; Unity keeps only root objects and their
            // components, and warns on others.
            if (go != null)
                go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
                if (Engine.IsLive(go))
                    Engine.Collect(go, list, false, false);
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
    }
}
