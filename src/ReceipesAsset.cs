/*
 * Recipe that makes productQty of productAsset from the listed ingredients over duration.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "ReceipesAsset", menuName = "Items/ReceipeItem")]
public class ReceipesAsset : ScriptableObject
{
    public ItemAsset productAsset;
    public int productQty;
    public int duration;

    [Header("This is for furnace crafting")]
    public ItemAsset holdingItem;
    [Header("MAX 3")]
    public ReceipeItem[] receipes;

    public bool log;

    /// <summary>
    /// Ingredient entry stored inside the recipe, with the same two fields as ReceipeItemAsset.
    /// </summary>
    [System.Serializable]
    public class ReceipeItem
    {
        public ItemAsset itemAsset;
        public int quantity;
    }
}
