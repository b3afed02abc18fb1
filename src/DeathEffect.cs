/// <summary>
/// 0 is none; other values are FastPool ids, effects above 10000.
/// </summary>
public enum DeathEffect
{
    none = 0
}
