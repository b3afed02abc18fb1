/*
 * Work bench crafting UI. Show fills a reusable list of craft slots from a recipe list, ShowCraft
 * stores the selected recipe and shows its details, and Craft checks inventory space and materials
 * before consuming the materials and adding the product. Slots are created only when a longer list
 * arrives, and a shorter list disables the extra slots instead of destroying them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WorkBenchCraftingManager : MonoBehaviour
{
    private const int BOXES = 5;

    public GameObject craftPrefab;
    [SerializeField]
    private Transform actualList;
    [SerializeField]
    private UI_ItemInfo itemInfo;
    [SerializeField]
    private GameObject mainContainer;

    public Image[] boxButtons;
    private List<UI_CraftSlot> craftSlots = new List<UI_CraftSlot>();
    ReceipesAsset currentRecipe;

    private void Awake()
    {
        mainContainer.SetActive(false);
	}

	public void Show(ReceipesAssetList list)
	{
		int i = 0;
		// Example: with 3 slots and 5 recipes, slots 0 to 2 are re-initialised and two new slots
		// are added. With 5 slots and 2 recipes, slots 2 to 4 are disabled.
		for (i = 0; i < list.receipes.Count; i++) {
			if (i < craftSlots.Count)
				craftSlots [i].Init (list.receipes[i]);
			else
				AddSlot (list.receipes [i]);
		}
		for (; i < craftSlots.Count; i++) {
			craftSlots [i].Disable ();
		}
		mainContainer.SetActive (true);
	}

	public void Hide ()
	{
		mainContainer.SetActive (false);
	}

	void AddSlot(ReceipesAsset item)
    {
        GameObject go = Instantiate(craftPrefab);
        // Passing false for worldPositionStays keeps the prefab's local layout under the list
        // parent.
        go.transform.SetParent(actualList, false);
        UI_CraftSlot slot = go.GetComponent<UI_CraftSlot>();
        craftSlots.Add(slot);
        slot.Init(item);
    }

    /// <summary>
    /// Craft works on the recipe stored here, so a slot must be selected before crafting.
    /// </summary>
    public void ShowCraft(ReceipesAsset recipe, int slotIndex)
    {
        DeselectAllBut(slotIndex);
        currentRecipe = recipe;
        GameController.instance.hud.itemInfo.Show(recipe.productAsset);
        itemInfo.ShowCraft(recipe);
    }

    public void DeselectAllBut(int slotIndex)
    {
        for (int i = 0; i < craftSlots.Count; i++)
        {
            if (i == slotIndex) continue;
            craftSlots[i].Deselect();
        }
    }

    public void Craft()
    {
        bool checkMats = true;
        // Space is checked first. A result of -1 means no matching stack or empty slot can take
        // the product, so nothing is consumed.
        int inventorySlot = GameController.instance.hud.inventory.GetSameOrEmptySlot(currentRecipe.productAsset, currentRecipe.productQty);
        if (inventorySlot == -1)
        {
            GameController.instance.sound.PlayClick();
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            return;
        }
        // Every ingredient is checked before any is removed, so a shortfall consumes nothing and
        // the message appears for the first missing ingredient.
        for (int i = 0; i < currentRecipe.receipes.Length; i++)
        {
            if (!GameController.instance.hud.inventory.HaveItems(currentRecipe.receipes[i].itemAsset.id, currentRecipe.receipes[i].quantity))
            {
                checkMats = false;
                GameController.instance.hud.message.Show(Definitions.kMissingMaterialsText, true);
                break;
            }
        }

        if (checkMats)
        {
            for (int i = 0; i < currentRecipe.receipes.Length; i++)
                GameController.instance.hud.inventory.RemoveItems(currentRecipe.receipes[i].itemAsset.id, currentRecipe.receipes[i].quantity);
            GameController.instance.sound.PlaySfx(Sfx.craft);
            // The product is added only after all materials have been removed, into the space
            // confirmed above.
            GameController.instance.hud.inventory.AddToInventory(currentRecipe.productAsset, currentRecipe.productQty, false);
            MyAnalytics.LogSurvivalCraft(currentRecipe.productAsset.title);
        }
        else
            GameController.instance.sound.PlayClick();
    }
}
