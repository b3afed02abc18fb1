/// <summary>
/// Drop weights: each value is the number in its name.
/// </summary>
public enum Chance
{
    Junk_2000 = 2000,
    Common_1000 = 1000,
    Uncommon_500 = 500,
    Rare_100 = 100,
    Legendary_5 = 5
}
