/*
 * Fills one row from a recipe, hiding the icon of any slot that has no item, and later shows or
 * hides the row according to the recipe's tier.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A recipe-book row: the items to combine and, when unlocked, the product with its success rate.
/// </summary>
public class UI_RecipeCombinationRow : MonoBehaviour
{
    public Image item1;
    public Image item2;
    public Image item3;
    public Image product;
    public TextMeshProUGUI info;

    CombineRecipe recipe;

    public void Init(CombineRecipe recipe, bool unlocked)
    {
        this.recipe = recipe;
        SetIcon(item1, recipe.item1);
        SetIcon(item2, recipe.item2);
        SetIcon(item3, recipe.item3);
        // A locked recipe passes null here, so its product icon is hidden just like an empty slot.
        SetIcon(product, unlocked ? recipe.product : null);
        info.text = unlocked ? "x" + recipe.quantity + " " + recipe.success + "%" : "???";
    }

    void SetIcon(Image image, ItemAsset item)
    {
        image.sprite = item != null ? item.sprite : null;
        image.enabled = item != null;
    }

    public void Show(CombineTier tier)
    {
        // Init must run first, because recipe is null before it.
        gameObject.SetActive(recipe.tier == tier);
    }
}
