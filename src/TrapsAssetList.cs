/*
 * List of trap assets looked up by id. Zero returns null at once, and with duplicate ids the first
 * match wins.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TrapsAssetList", menuName = "Items/TrapsAssetList")]
public class TrapsAssetList : ScriptableObject
{
    public LevelTrapAsset[] traps;

    public LevelTrapAsset Item(int id)
    {
        if (id == 0)
        {
            return null;
        }
        for (int i = 0; i < traps.Length; i++)
        {
            if (traps[i].id == id)
                return traps[i];
        }
        return null;
    }
}
