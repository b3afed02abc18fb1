/*
 * Shows the given sprite in the icon, and hides the icon when the sprite is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CombineSlot : MonoBehaviour
{
    public Image icon;

    public void UpdateSlot(Sprite sprite)
    {
        icon.sprite = sprite;
        icon.enabled = sprite != null;
    }
}
