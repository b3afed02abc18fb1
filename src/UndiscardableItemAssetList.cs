/*
 * Holds three item lists. ContainsItem searches only items, compares asset references, and returns
 * false for an asset not listed there.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UndiscardableItemAssetList", menuName = "Items/UndiscardableItemAssetList")]
public class UndiscardableItemAssetList : ScriptableObject
{
    public ItemAsset[] items;
    public ItemAsset[] discardList;
    public ItemAsset[] tradeList;

    public bool ContainsItem(ItemAsset asset)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] == asset)
                return true;
        }
        return false;
    }
}
