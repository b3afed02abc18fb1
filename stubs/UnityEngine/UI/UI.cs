// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems): Graphic, Image, Button, written from the game's calls.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }
}
