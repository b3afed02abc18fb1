/*
 * Standalone asset pairing one item with a quantity, as a recipe ingredient.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ReceipeItemAsset", menuName = "Items/ReceipeIngredient")]
public class ReceipeItemAsset : ScriptableObject
{
    public ItemAsset itemAsset;
    public int quantity;
}
