using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One inventory, hotbar or storage slot: the item's icon, its count and a selection frame.
/// </summary>
public class UI_InventorySlot : MonoBehaviour
{
    public bool isHotKey;
    public int slotIndex;

    public Image icon;
    public TextMeshProUGUI quantity;
    public GameObject highlight;
    /// <summary>
    /// Set on the inventory's first grid slots: the inventory whose hotbar button shows the same item.
    /// </summary>
    public InventoryManager hotKeyOf;

    /// <summary>
    /// A null sprite keeps the current icon while qty is above 0; a qty of 0 or less empties the
    /// slot. The count shows only above 1. A grid slot with a hotbar button refreshes that too.
    /// </summary>
    public void UpdateSlot(Sprite sprite, int qty)
    {
        if (hotKeyOf != null)
            hotKeyOf.UpdateHotKey(slotIndex);
        if (qty <= 0)
        {
            icon.sprite = null;
            icon.enabled = false;
            quantity.text = string.Empty;
            Select(false);
            return;
        }

        if (sprite != null)
            icon.sprite = sprite;

        icon.enabled = true;
        quantity.text = qty > 1 ? qty.ToString() : string.Empty;
    }

    public void Select(bool selected)
    {
        highlight.SetActive(selected);
    }
}
