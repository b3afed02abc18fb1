/*
 * Subclass of CharacterCreateAsset with no members of its own; it adds only a separate asset menu
 * entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterCreate_Pet", menuName = "Items/CharacterCreate_Pet")]
public class PetAsset : CharacterCreateAsset
{

}
