/*
 * Spawn table over units, built in OnEnable when no table is set. With sameChance every unit gets
 * weight 1, otherwise its rarity, and unqiueSpawn becomes the entry's unique flag.
 */
using rds;
using UnityEngine;

[CreateAssetMenu(fileName = "UnitAssetList", menuName = "Items/UnitAssetList")]
public class UnitAssetList : ScriptableObject
{
    public UnitAsset[] unit;
    public RDSTable lootTable;
    public UnitAsset[] boss;
    public bool sameChance;

    void OnEnable()
    {
        if (lootTable == null)
        {
            lootTable = new RDSTable();
            for (int i = 0; i < unit.Length; i++)
            {
                if (sameChance)
                {
                    lootTable.AddEntry(new RDSItem(i, unit[i]), 1, unit[i].unqiueSpawn);
                    continue;
                }
                lootTable.AddEntry(new RDSItem(i, unit[i]), unit[i].rarity, unit[i].unqiueSpawn);
            }
        }
    }
}
