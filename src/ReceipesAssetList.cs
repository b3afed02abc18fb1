/*
 * Recipe list searched by the product's item id, or read by index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ReceipesAssetList", menuName = "Items/ReceipesList")]
public class ReceipesAssetList : ScriptableObject
{
    public List<ReceipesAsset> receipes;

    public int FindReceipeIndex(int id)
    {
        for (int i = 0; i < receipes.Count; i++)
        {
            if (receipes[i].productAsset.id == id)
            {
                return i;
            }
        }
        // -1 means no recipe makes that item; with duplicates the first index wins.
        return -1;
    }

    public ReceipesAsset GetReceipe(int index)
    {
        // An index at or past Count throws instead of returning null.
        if (index < receipes.Count)
        {
            return receipes[index];
        }
        throw new UnassignedReferenceException("Invalid receipe index");
    }
}
