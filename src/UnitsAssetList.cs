/*
 * Looks units up by id. Zero returns null without scanning, and with duplicate ids the first match
 * wins.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "UnitsAssetList", menuName = "Items/UnitsAssetList")]
public class UnitsAssetList : ScriptableObject
{
    public UnitAsset[] units;
    public UnitAsset Unit(int id)
    {
        if (id == 0)
        {
            return null;
        }
        for (int i = 0; i < units.Length; i++)
        {
            if(units[i].id == id)
            return units[i];
        }
        return null;
    }

 
}
