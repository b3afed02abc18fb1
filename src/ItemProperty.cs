/// <summary>
/// Ring effects; EquipItem copies up to two into the stats' ring1 and ring2.
/// </summary>
public enum ItemProperty
{
    none,
    CriticalChance,
    HPRegen,
    MPRegen
}
