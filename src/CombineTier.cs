/// <summary>
/// Recipe book tiers that a CombineRecipe is listed under; Tier1 is zero.
/// </summary>
public enum CombineTier
{
    Tier1,
    Tier2
}
