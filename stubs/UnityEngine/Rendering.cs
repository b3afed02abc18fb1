// Stand-in for the Unity engine's 2D rendering components (UnityEngine): Sprite, SpriteRenderer, TextMesh, Camera,
// Animator. They keep their state; nothing is drawn. Written from the game's calls.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture };
        }
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        // The enabled camera tagged "MainCamera" or named "Main Camera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && (c.gameObject.tag == "MainCamera" || c.name == "Main Camera"))
                        return c;
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        // FNV-1a of the name: the same name always gives the same hash.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
                h = (h ^ c) * 16777619;
            return (int)h;
        }

        // No animation runs here.
        public void Play(string stateName) { }
    }
}
