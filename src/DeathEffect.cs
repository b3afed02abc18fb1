/// <summary>
/// 0 is none; other values are FastPool ids, effects above 10000.
/// </summary>
public enum DeathEffect
{
    none = 0,
    smoke = 10011,
    explosion = 10012
}
