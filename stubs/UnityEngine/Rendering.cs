// Stand-in for the Unity engine's 2D rendering components (UnityEngine): Sprite, SpriteRenderer, TextMesh, Camera,
// Animator. They keep their state; nothing is drawn. Written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float orthographicSize = 5f;

        /// <summary>The enabled camera tagged "MainCamera" or named "Main Camera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && (c.CompareTag("MainCamera") || c.name == "Main Camera"))
                        return c;
                return null;
            }
        }

        public void Render() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        /// <summary>The state last given to Play.</summary>
        public string state { get; private set; }

        /// <summary>FNV-1a of the name: the same name always gives the same hash.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
                h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public bool GetBool(int id) { return parameters.TryGetValue(id, out object v) && (bool)v; }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public int GetInteger(int id) { return parameters.TryGetValue(id, out object v) ? (int)v : 0; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public float GetFloat(int id) { return parameters.TryGetValue(id, out object v) ? (float)v : 0f; }
        public void Play(string stateName) { state = stateName; }
    }
}
