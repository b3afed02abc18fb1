/*
 * Groups combine recipes into one asset created from the Items menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CombineRecipeList", menuName = "Items/CombineRecipeList")]
public class CombineRecipeList : ScriptableObject
{
    public List<CombineRecipe> recipes;
}
