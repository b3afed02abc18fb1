using UnityEngine;

/// <summary>
/// A choice on the character screen (a race or a pet).
/// </summary>
[CreateAssetMenu(fileName = "CharacterCreate", menuName = "Items/CharacterCreate")]
public class CharacterCreateAsset : ScriptableObject
{
    public string title;
    public Sprite sprite;
    [Header("Locked until unlocked by a character card")]
    public bool locked;
}
