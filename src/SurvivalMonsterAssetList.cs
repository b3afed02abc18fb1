/*
 * Holds one UnitAssetList spawn table per entry of dayMonsters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SurvivalMonsterAssetList", menuName = "Items/SurvivalMonsterAssetList")]
public class SurvivalMonsterAssetList : ScriptableObject
{
    public UnitAssetList[] dayMonsters;
}
