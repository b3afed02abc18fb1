/*
 * Lists items, each with a quantity and a current count, plus an age range that defaults to 0
 * through 2.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ValidationAssetList", menuName = "Items/ValidationAssetList")]
public class ValidationAssetList : ScriptableObject
{
    public ValidateItem[] items;
    public float minAge;
    public float maxAge = 2f;


    public ValidateItem Item(int id)
    {
        for (int i = 0; i < items.Length; i++)
        {
            // Unlike the other lookups, id 0 is searched like any other id; no match returns null.
            if (items[i].item.id == id)
                return items[i];
        }
        return null;
    }

    [Serializable]
    public class ValidateItem
    {
        public ItemAsset item;
        public int quantity;
        public int current;
    }
}
