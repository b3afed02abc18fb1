using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// One inventory, storage or equipment slot as saved by ES2: only assetId and quantity are saved.
/// </summary>
public class InventoryItem
{
    // -1 is an empty slot.
    public int assetId = -1;
    [NonSerialized]
    public ItemAsset asset;
    public int quantity;
    // The live count; quantity is refreshed from it before a save.
    [NonSerialized]
    public ObscuredInt useQty;

    public int Quantity { get { return useQty; } }

    public Sprite Sprite { get { return asset != null ? asset.sprite : null; } }

    /// <summary>
    /// A null asset empties the slot.
    /// </summary>
    public void Set(ItemAsset asset, int qty)
    {
        assetId = asset != null ? asset.id : -1;
        this.asset = asset;
        quantity = qty;
        useQty = qty;
    }
}
