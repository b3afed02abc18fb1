/*
 * Trap prefab paired with an id that GenerateID sets once, while it is still zero; TrapsAssetList
 * finds traps by that id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelTrapAsset", menuName = "Items/LevelTrapAsset")]
public class LevelTrapAsset : ScriptableObject
{
    public int id;
    public GameObject prefab;

    public void GenerateID()
    {
        if (id == 0)
            id = (int)(Helpers.GetTimeStamp() - 1.4698e+09);
    }
}
