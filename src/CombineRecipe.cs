using UnityEngine;

/// <summary>
/// item1 and item2 combine in either order; item3 is optional.
/// </summary>
[CreateAssetMenu(fileName = "CombineRecipe", menuName = "Items/CombineRecipe")]
public class CombineRecipe : ScriptableObject
{
    public ItemAsset item1;
    public ItemAsset item2;
    public ItemAsset item3;

    public ItemAsset product;
    public int quantity = 1;
    [Header("Success rate in percent")]
    public float success;
    public Sfx successSound = Sfx.combineSuccess;
    public Sfx failSound = Sfx.combineFail;

    [Header("Recipe book tier it is listed under")]
    public CombineTier tier;
}
