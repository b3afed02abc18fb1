using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An equipment slot; index is its position in InventoryManager's equipment array, which is also
/// the slot index handed to PlayerController.EquipItem.
/// </summary>
public class UI_EquipementSlot : MonoBehaviour
{
    public ItemType slotType;
    public int index;
    public Image icon;

    InventoryItem item = new InventoryItem();

    public InventoryItem InventoryItem
    {
        get
        {
            return item;
        }
    }

    public ItemAsset ItemAsset
    {
        get
        {
            return item.asset;
        }
    }

    string SavePath
    {
        get
        {
            return Definitions.m_CharacterSavePath + "&tag=equipSlot_" + index + "_pSlot" + GameController.instance.playerSlot;
        }
    }

    public bool Equip(ItemAsset asset)
    {
        return asset != null && asset.type == slotType;
    }

    /// <summary>
    /// A null sprite means the slot was emptied (unequipped or trashed), so its item goes too.
    /// </summary>
    public void UpdateSlot(Sprite sprite)
    {
        if (sprite == null)
            item.Set(null, 0);

        icon.sprite = sprite;
        icon.enabled = sprite != null;
    }

    public void ClearSlot()
    {
        UpdateSlot(null);
    }

    public void Save()
    {
        item.quantity = item.Quantity;
        ES2.Save(item, SavePath);
    }

    public void Load()
    {
        item.Set(null, 0);
        if (ES2.Exists(SavePath))
        {
            InventoryItem saved = ES2.Load<InventoryItem>(SavePath);
            ItemAsset asset = GameController.instance.itemList.Item(saved.assetId);
            if (asset != null)
                item.Set(asset, saved.quantity);
        }

        UpdateSlot(item.Sprite);
        GameController.instance.player.EquipItem(slotType, item.asset, index);
    }
}
