/// <summary>
/// 0 is none; other values are FastPool ids of the cast effect.
/// </summary>
public enum Magic
{
    none = 0,
    fireball = 10101,
    heal = 10102
}
