/*
 * Builds one hidden craft row per recipe in craftingList and shows rows by category through five
 * filter buttons, tinting the chosen button green. Selecting a row stores it as currentRecipe and
 * deselects every other row. Craft checks for inventory room and for every material, and only when
 * all are present does it remove the materials and add the product. Craft reads currentRecipe, so
 * a row has to be selected first.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingManager : MonoBehaviour
{
	const int BOXES = 5;

	public ReceipesAssetList craftingList;
	public GameObject craftPrefab;

	[SerializeField]
	Transform actualList;
	UI_CraftSlot[] craftSlots;
	[SerializeField]
	UI_ItemInfo itemInfo;

	[SerializeField]
	GameObject mainContainer;

	ReceipesAsset currentRecipe;

	//Weapon, Armors, Shields and Others/helmets
	public Image[] boxButtons;

	void Awake()
	{
		// craftSlots[i] pairs with craftingList.receipes[i]; rows start inactive, so none shows
		// until a category is picked.
		craftSlots = new UI_CraftSlot[craftingList.receipes.Count];

		for (int i = 0; i < craftingList.receipes.Count; i++)
		{
			GameObject rowObj = Instantiate(craftPrefab);
			rowObj.transform.SetParent(actualList, false);
			craftSlots [i] = rowObj.GetComponent<UI_CraftSlot> ();
			craftSlots [i].Init (craftingList.receipes [i]);
			rowObj.SetActive (false);
		}

		mainContainer.SetActive (false);
	}

	public void Show()
	{
		mainContainer.SetActive (true);
	}

	public void Hide()
	{
		mainContainer.SetActive (false);
	}

	public void ShowCraft(ReceipesAsset recipe, int slotIndex)
	{
		DeselectAllBut (slotIndex);

		currentRecipe = recipe;

		GameController.instance.hud.itemInfo.Show (recipe.productAsset);
		itemInfo.ShowCraft (recipe);
	}

	/// <summary>
	/// slotIndex is an index into craftSlots; every other row is deselected.
	/// </summary>
	public void DeselectAllBut(int slotIndex)
	{
		for (int i = 0; i < craftSlots.Length; i++)
		{
			if (i == slotIndex)
				continue;

			craftSlots [i].Deselect ();
		}
	}

	public void Craft()
	{
		bool canCraft = true;

		//check inventory for open slot
		int sameSlot = GameController.instance.hud.inventory.GetSameOrEmptySlot (currentRecipe.productAsset, currentRecipe.productQty);
		if (sameSlot == -1)
		{
			GameController.instance.sound.PlayClick ();
			GameController.instance.hud.message.Show (Definitions.kInventoryFullText);
			return;
		}

		// The first missing material ends the check with one message; nothing is removed unless
		// every material is present in its full quantity.
		for (int i = 0; i < currentRecipe.receipes.Length; i++)
		{
			if (!GameController.instance.hud.inventory.HaveItems (currentRecipe.receipes[i].itemAsset.id, currentRecipe.receipes[i].quantity))
			{
				canCraft = false;
				GameController.instance.hud.message.Show (Definitions.kMissingMaterialsText);
				break;
			}
		}

		if (canCraft)
		{
			for (int i = 0; i < currentRecipe.receipes.Length; i++)
				GameController.instance.hud.inventory.RemoveItems (currentRecipe.receipes[i].itemAsset.id, currentRecipe.receipes[i].quantity);

			GameController.instance.sound.PlaySfx (Sfx.craft);
			// Room for the product was confirmed at the start, and AddToInventory's result is not
			// checked here.
			GameController.instance.hud.inventory.AddToInventory (currentRecipe.productAsset, currentRecipe.productQty, false);

            MyAnalytics.LogCraft(currentRecipe.productAsset.title);
		}
		else
			GameController.instance.sound.PlayClick ();
	}

	public void ShowWeapons()
	{
		GameController.instance.sound.PlayClick ();
		ShowOnly (ItemType.Weapon);
		UpdateBoxColor (0);
	}

	public void ShowArmors()
	{
		GameController.instance.sound.PlayClick ();
		ShowOnly (ItemType.Body);
		UpdateBoxColor (1);
	}

	public void ShowHelmets()
	{
		GameController.instance.sound.PlayClick ();
		ShowOnly (ItemType.Hat);
		UpdateBoxColor (2);
	}

	public void ShowShields()
	{
		GameController.instance.sound.PlayClick ();
		// Filters by the item's Shield flag rather than by its type.
		for (int i = 0; i < craftSlots.Length; i++)
			craftSlots[i].gameObject.SetActive (craftSlots[i].Item.Shield);

		UpdateBoxColor (3);
	}

	public void ShowOthers()
	{
		GameController.instance.sound.PlayClick ();
		// Shows every item whose Equipment flag is false.
		for (int i = 0; i < craftSlots.Length; i++)
			craftSlots[i].gameObject.SetActive (!craftSlots[i].Item.Equipment);

		UpdateBoxColor (4);
	}

	void ShowOnly(ItemType type)
	{
		for (int i = 0; i < craftSlots.Length; i++)
			craftSlots[i].gameObject.SetActive (craftSlots[i].Item.type == type);
	}

	/// <summary>
	/// BOXES is 5, matching indices 0 to 4 passed by the five Show methods, so boxButtons needs at
	/// least five entries.
	/// </summary>
	void UpdateBoxColor(int selected)
	{
		for (int i = 0; i < BOXES; i++)
		{
			if (selected == i)
				boxButtons [i].color = Color.green;
			else
				boxButtons [i].color = Color.white;
		}
	}
}
