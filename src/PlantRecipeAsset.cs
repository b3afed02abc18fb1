/*
 * Recipe that also lists plant stages in order, each a sprite and a time value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlantRecipeAsset", menuName = "Items/PlantRecipeAsset")]
public class PlantRecipeAsset : ReceipesAsset
{
    public PlantStage[] plantStages;
    [System.Serializable]
    public struct PlantStage
    {
        public Sprite stage;
        public int time;
    }
}
