/// <summary>
/// A status with two values: none, or poison.
/// </summary>
public enum UnitStatus
{
    none,
    poison
}
