using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A recipe row of the crafting panels; its click shows the recipe in the panel above it.
/// </summary>
public class UI_CraftSlot : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI quantity;
    public GameObject highlight;

    ReceipesAsset recipe;

    public ItemAsset Item
    {
        get
        {
            return recipe.productAsset;
        }
    }

    public void Init(ReceipesAsset recipe)
    {
        this.recipe = recipe;
        icon.sprite = recipe.productAsset.sprite;
        quantity.text = recipe.productQty > 1 ? "x" + recipe.productQty : string.Empty;
        Deselect();
        gameObject.SetActive(true);
    }

    public void Deselect()
    {
        highlight.SetActive(false);
    }

    public void Disable()
    {
        Deselect();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The panels add their slots in recipe order to one list, so the sibling index is the slot's
    /// index there.
    /// </summary>
    public void Click()
    {
        GameController.instance.sound.PlayClick();
        highlight.SetActive(true);

        int slotIndex = transform.GetSiblingIndex();
        CraftingManager crafting = GetComponentInParent<CraftingManager>();
        if (crafting != null)
            crafting.ShowCraft(recipe, slotIndex);
        else
            GetComponentInParent<WorkBenchCraftingManager>().ShowCraft(recipe, slotIndex);
    }
}
