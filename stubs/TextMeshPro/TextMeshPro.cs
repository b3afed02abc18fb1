// Stand-in for TextMesh Pro (TMPro): labels that hold their text, font and colour.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MonoBehaviour
    {
        public string text = string.Empty;
        public TMP_FontAsset font;
        public Color color = Color.white;
    }

    // A label on a UI canvas.
    public class TextMeshProUGUI : TMP_Text
    {
    }

    // A label in the world.
    public class TextMeshPro : TMP_Text
    {
    }
}
