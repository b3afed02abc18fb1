/*
 * Registry of item assets, with lookups by reference or by id. The Sprite and Title helpers return
 * null or an empty string when nothing matches. Title gives the asset's object name, not its
 * translated title.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ItemAssetList", menuName = "Items/List", order = 1)]
public class ItemAssetList : ScriptableObject
{
    public ItemAsset[] items;
    public ItemAsset currency;

    public ItemAsset Item(ItemAsset asset)
    {
        // Returns the same reference only when it is in items, so this works as a membership
        // check.
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] == asset)
                return items[i];
        }
        return null;
    }

    public Sprite Sprite(ItemAsset asset)
    {
        var item = Item(asset);
        if(item != null)
           return item.sprite;
        
        return null;
    }
    public string Title(ItemAsset asset)
    {
        var item = Item(asset);
        if (item != null)
            return item.name;
        
        return string.Empty;
    }

    public ItemAsset Item(int id)
    {
        // Zero is the unassigned id, so it returns null without scanning; with duplicate ids the
        // first match wins.
        if (id == 0)
        {
            return null;
        }
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].id == id)
                return items[i];
        }
        return null;
    }

    public Sprite Sprite(int id)
    {
        var item = Item(id);
        if (item != null)
            return item.sprite;

        return null;
    }
    public string Title(int id)
    {
        var item = Item(id);
        if (item != null)
            return item.name;

        return string.Empty;
    }
}
