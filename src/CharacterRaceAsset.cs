using UnityEngine;

/// <summary>
/// A playable race: the base stats a new hero starts with.
/// </summary>
[CreateAssetMenu(fileName = "CharacterCreate_Race", menuName = "Items/CharacterCreate_Race")]
public class CharacterRaceAsset : CharacterCreateAsset
{
    public int baseHP;
    public int baseMP;
    public int baseStamina;
}
