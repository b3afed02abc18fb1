/*
 * Keeps a fixed number of chest slots, maxSlots, each pairing a UI slot with the InventoryItem at
 * the same index. Awake builds both, so Items, UpdateSlot, ClearSlot and SelectSlot accept indexes
 * from 0 to maxSlots - 1. The contents are saved as one list under a key that includes the current
 * playerSlot. Load rebuilds every slot from that list and leaves empty any slot the save lacks.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The chest: slots like the inventory's, saved per player slot. InventoryManager moves items in
/// and out through Items(i) and UpdateSlot.
/// </summary>
public class StorageController : MonoBehaviour
{
    public Transform slotContainer;
    public GameObject slotPrefab;
    public GameObject panel;
    /// <summary>
    /// Read only in Awake, so changing it later does not resize the chest.
    /// </summary>
    public int maxSlots = 25;

    UI_InventorySlot[] slots;
    List<InventoryItem> items = new List<InventoryItem>();

    string SavePath
    {
        get
        {
            return Definitions.m_CharacterSavePath + "&tag=storage_pSlot" + GameController.instance.playerSlot;
        }
    }

    void Awake()
    {
        slots = new UI_InventorySlot[maxSlots];
        for (int i = 0; i < maxSlots; i++)
        {
            GameObject s = Instantiate(slotPrefab);
            s.transform.SetParent(slotContainer, false);
            s.name = "StorageSlot_" + i;
            slots[i] = s.GetComponent<UI_InventorySlot>();
            slots[i].slotIndex = i;
            items.Add(new InventoryItem());
        }
        panel.SetActive(false);
    }

    public void Show()
    {
        GameController.instance.sound.PlayClick();
        panel.SetActive(true);
    }

    public void Hide()
    {
        DeselectAll();
        // -1 tells the inventory that the pointer is over no storage slot.
        GameController.instance.hud.inventory.hoveringOverStorageSlotIndex = -1;
        panel.SetActive(false);
    }

    public InventoryItem Items(int i)
    {
        return items[i];
    }

    public void UpdateSlot(int i, bool save)
    {
        slots[i].UpdateSlot(items[i].Sprite, items[i].Quantity);
        if (save)
            Save();
    }

    public void ClearSlot(int i)
    {
        items[i].Set(null, 0);
        slots[i].UpdateSlot(null, 0);
    }

    public void DeselectAll()
    {
        for (int i = 0; i < slots.Length; i++)
            slots[i].Select(false);
    }

    public void SelectSlot(int i, bool sound)
    {
        DeselectAll();
        // Everything is deselected first, and an empty slot is never highlighted and makes no
        // sound.
        if (items[i].asset == null)
            return;

        slots[i].Select(true);
        if (sound)
            GameController.instance.sound.PlayClick();
    }

    void Save()
    {
        for (int i = 0; i < items.Count; i++)
            items[i].quantity = items[i].Quantity;
        ES2.Save(items, SavePath);
    }

    public void Load()
    {
        List<InventoryItem> saved = ES2.Exists(SavePath) ? ES2.LoadList<InventoryItem>(SavePath) : new List<InventoryItem>();
        for (int i = 0; i < items.Count; i++)
        {
            // Slots past the saved count, and saved asset ids that the item list cannot resolve,
            // load as empty.
            ItemAsset asset = i < saved.Count ? GameController.instance.itemList.Item(saved[i].assetId) : null;
            items[i].Set(asset, asset != null ? saved[i].quantity : 0);
            // false avoids writing the save again while it is being read.
            UpdateSlot(i, false);
        }
        DeselectAll();
    }
}
