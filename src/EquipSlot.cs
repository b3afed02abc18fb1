/// <summary>
/// Indexes PlayerStats' five-element bonus arrays.
/// </summary>
public enum EquipSlot
{
    Weapon,
    Body,
    Hat,
    Shield,
    Ring
}
