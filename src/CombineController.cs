/*
 * Drives a combine panel with slots for two required items, an optional third item and an optional
 * scroll. Each slot change matches the slots against the recipe list, taking the first two items
 * in either order, and previews the product and its success text. Combine checks that the
 * inventory holds each placed item. BeginCombine then locks input and rolls against the recipe
 * rate plus the scroll and book bonuses. CombineIt plays a shake tween, and when it completes it
 * adds the product or the fail item and removes the used items. The canCombine flag blocks slot
 * changes and repeated combines until that tween ends or Clear runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class CombineController : MonoBehaviour
{
	public CombineRecipeList combinationList;
	public GameObject mainContainer;
	public TextMeshProUGUI title;
	public TextMeshProUGUI success;
	public Image productImg;
	public Transform productTransform;
	public GameObject combineBuffer;

	public TextMeshProUGUI combineListTitle;
	public GameObject combineListContainer;
	public GameObject combineListPrefab;
	public Transform combineActualList;

	public UI_CombineSlot slot1;
	public UI_CombineSlot slot2;
	public UI_CombineSlot slotS;
	public UI_CombineSlot scrollSlot;
	public Button combineButton;

	public ItemAsset failAsset;

	[SerializeField]
	ItemAsset combineScroll;

	/// <summary>
	/// s1, s2 and s3 hold the assets in slot1, slot2 and slotS; AddToCombine keeps them distinct by
	/// emptying any other slot that already holds the same asset.
	/// </summary>
	ItemAsset s1;
	ItemAsset s2;
	ItemAsset s3;
	ItemAsset scroll;
	ItemAsset previewProduct;

	/// <summary>
	/// One row per recipe, in the same order as combinationList.recipes, built in Awake.
	/// </summary>
	List<UI_RecipeCombinationRow> combineRecipe = new List<UI_RecipeCombinationRow>();

	CombineRecipe recipe;

	/// <summary>
	/// False while a combine tween runs; AddToCombine and Combine return early until the tween's
	/// completion callback or Clear sets it back to true.
	/// </summary>
	bool canCombine = true;
	/// <summary>
	/// Set by UsingBook and cleared whenever one of the three item slots changes; while set it adds
	/// 50 to the rolled rate.
	/// </summary>
	bool usingBook;
	bool[] unlocked;

	void Save()
	{
	}

	void Awake()
	{
		// Each row is added before Init is called on combineRecipe[i], so combineRecipe[i] always
		// pairs with recipes[i].
		for (int i = 0; i < combinationList.recipes.Count; i++)
		{
			GameObject rowObj = Instantiate(combineListPrefab);
			rowObj.transform.SetParent(combineActualList, false);
			combineRecipe.Add (rowObj.GetComponent<UI_RecipeCombinationRow>());
			combineRecipe [i].Init (combinationList.recipes[i], true);
		}

		mainContainer.SetActive (false);
		combineListContainer.SetActive (false);
	}

	void Start()
	{
		combineButton.interactable = false;
		productImg.enabled = false;	
	}

	public void SetCombineListTitle(string title)
	{
		combineListTitle.text = title;
	}

	/// <summary>
	/// Indices 0, 1 and 2 are the item slots and 4 is the scroll slot; any other index plays the
	/// sound and returns without changing state or rechecking.
	/// </summary>
	public void AddToCombine(int slotIndex, ItemAsset asset)
	{
		if (!canCombine)
			return;

		GameController.instance.sound.PlaySfx(Sfx.combineSlot);

		switch (slotIndex)
		{
		case 0:
			usingBook = false;
			s1 = asset;
			slot1.UpdateSlot(asset == null ? null: asset.sprite);

			// Example: placing asset A in slot 0 while slot 1 already holds A empties slot 1.
			if (s1 == s2)
			{
				s2 = null;
				slot2.UpdateSlot (null);
			}
			if (s1 == s3)
			{
				s3 = null;
				slotS.UpdateSlot (null);
			}
			break;
		case 1:
			usingBook = false;
			s2 = asset;
			slot2.UpdateSlot(asset == null ? null: asset.sprite);

			if (s1 == s2)
			{
				s1 = null;
				slot1.UpdateSlot (null);
			}
			if (s2 == s3)
			{
				s3 = null;
				slotS.UpdateSlot (null);
			}
			break;
		case 2:
			usingBook = false;
			s3 = asset;
			slotS.UpdateSlot(asset == null ? null: asset.sprite);

			if (s1 == s3)
			{
				s1 = null;
				slot1.UpdateSlot (null);
			}
			if (s2 == s3)
			{
				s2 = null;
				slot2.UpdateSlot (null);
			}
			break;
		case 4:
			// A null asset, or one whose Scroll flag is false, empties the scroll slot instead of
			// filling it.
			if (asset == null || !asset.Scroll)
			{
				scroll = null;
				scrollSlot.UpdateSlot (null);	
			}
			else
			{
				scroll = asset;
				scrollSlot.UpdateSlot (asset.sprite);	
			}

			break;
		default:
			return;
		}

		CheckCombine ();
	}

	/// <summary>
	/// This needs a matched recipe, because UpdateSuccessText reads recipe.success through
	/// SuccessRate.
	/// </summary>
	public void UsingBook()
	{
		usingBook = true;
		UpdateSuccessText ();
	}

	public void Show()
	{
		mainContainer.SetActive (true);
		combineBuffer.SetActive (true);

		// Clear also sets canCombine back to true, so reopening the panel unlocks it even if a
		// combine tween was still running.
		Clear ();
		combineListContainer.SetActive (false);
	}

	public void Hide()
	{
		if (mainContainer.activeInHierarchy)
		{
			mainContainer.SetActive (false);
			Clear ();
		}

		combineBuffer.SetActive (false);
	}

	public void ShowRecipeList(CombineTier tier)
	{
		combineListContainer.SetActive (true);

		for (int i = 0; i < combineRecipe.Count; i++)
			combineRecipe[i].Show (tier);

		mainContainer.SetActive (false);
		combineBuffer.SetActive (false);
	}

	public void HideRecipeList()
	{
		combineListContainer.SetActive (false);
	}

	/// <summary>
	/// Slots 0 to 3 show item info only while a recipe is matched, and slot 3 shows the product.
	/// Slot 4 empties the scroll slot whether or not a recipe is matched; AddToCombine plays the
	/// slot sound as well unless canCombine is false.
	/// </summary>
	public void ShowProductInfo(int slot)
	{
		if (recipe != null)
		{
		switch (slot)
		{
			case 0:
				if (s1 != null)
				{
					GameController.instance.sound.PlayClick ();
					GameController.instance.hud.itemInfo.Show (s1);
				}
				break;
			case 1:
				if (s2 != null)
				{
					GameController.instance.sound.PlayClick ();
					GameController.instance.hud.itemInfo.Show (s2);
				}
				break;
			case 2:
				if (s3 != null)
				{
					GameController.instance.sound.PlayClick ();
					GameController.instance.hud.itemInfo.Show (s3);
				}
				break;
			case 3:
				GameController.instance.sound.PlayClick ();
				GameController.instance.hud.itemInfo.Show (recipe.product);
				break;
		}
		}

		if (slot == 4)
		{
			AddToCombine (4, null);
			GameController.instance.sound.PlaySfx (Sfx.combineSlot);
		}
	}

	void Clear()
	{
		s1 = null;
		s2 = null;
		s3 = null;
		scroll = null;

		slot1.UpdateSlot (null);
		slot2.UpdateSlot (null);
		slotS.UpdateSlot (null);
		scrollSlot.UpdateSlot (null);

		productImg.enabled = false;

		canCombine = true;
		title.text = string.Empty;
		success.text = string.Empty;
		combineButton.interactable = false;
		recipe = null;
	}

	/// <summary>
	/// With either required item missing, the preview and button are cleared. Otherwise, checkOnly
	/// false enables the button and matches the recipe again, while checkOnly true leaves the
	/// current preview as it is.
	/// </summary>
	void CheckCombine(bool checkOnly = false)
	{
		if (s1 == null || s2 == null)
		{
			productImg.enabled = false;
			title.text = string.Empty;
			success.text = string.Empty;
			combineButton.interactable = false;
			recipe = null;
		}
		else if (!checkOnly)
		{
			combineButton.interactable = true;
			UpdateRecipe (FindRecipeIndex ());
		}
	}

	void UpdateRecipe(int index)
	{
		// An unmatched combination still leaves the button enabled, and BeginCombine then produces
		// failAsset.
		if (index == -1)
		{
			title.text = GameController.instance.lang.Translate(Definitions.kCombineUnknown);
			success.text = "???";
			productImg.enabled = false;
			recipe = null;
			return;
		}

		recipe = GetRecipeAtIndex(index);
		title.text = recipe.product.Title;

		UpdateSuccessText (); 
			
		productImg.enabled = true;
		productImg.sprite = recipe.product.sprite;
	}

	void UpdateSuccessText()
	{
		// The shown rate is the base recipe.success only, because SuccessRate(false) skips the
		// bonuses, which are appended separately; a base of 40 with the book and combineScroll
		// shows 40 plus an additional 85.
		success.text = GameController.instance.lang.Translate(Definitions.kCombineSuccess).Replace("%d", SuccessRate (false).ToString());

		int effect = 0;
		if (usingBook)
			effect += 50;
		if (scroll == combineScroll)
			effect += 35;

		if (effect > 0)
			success.text += Definitions.AdditionalSuccess (effect);
	}

	/// <summary>
	/// Example with calculate true: a base of 40 with combineScroll and the book gives 40 + 35 + 50
	/// = 125, which beats every Random.Range(0, 100) result.
	/// </summary>
	float SuccessRate(bool calculate)
	{
		return recipe.success + ((calculate && scroll == combineScroll) ? 35: 0) + (calculate && usingBook ? 50 : 0);
	}

	/// <summary>
	/// Returns the first recipe whose item1 and item2 match the two slots in either order and whose
	/// item3 equals s3, requiring a null item3 when slotS is empty; otherwise returns -1. Example:
	/// slots holding B then A match a recipe listed as A, B.
	/// </summary>
	int FindRecipeIndex()
	{
		for (int i = 0; i < combinationList.recipes.Count; i++)
		{
			if (combinationList.recipes [i].item1 == s1 && combinationList.recipes [i].item2 == s2)
			{
				if (s3 != null && combinationList.recipes [i].item3 == s3)
					return i;
				else if (s3 == null && combinationList.recipes [i].item3 == null)
					return i;	
			}
			if (combinationList.recipes [i].item1 == s2 && combinationList.recipes [i].item2 == s1)
			{
				if (s3 != null && combinationList.recipes [i].item3 == s3)
					return i;
				else if (s3 == null && combinationList.recipes [i].item3 == null)
					return i;	
			}
		}

		return -1;
	}

	void UnlockRecipe(int index)
	{
	}

	CombineRecipe GetRecipeAtIndex(int index)
	{
		if (index == -1)
			return null;

		return combinationList.recipes [index];
	}

	/// <summary>
	/// An empty s1 or s2 returns at once with the slot sound. Each placed item that the inventory
	/// does not hold at least once gets its own missing-item message before the combine is refused.
	/// </summary>
	public void Combine()
	{
		if (!canCombine)
			return;

		bool ready = true;
		if (s1 == null)
		{
			GameController.instance.sound.PlaySfx (Sfx.combineSlot);
			return;
		}

		if (GameController.instance.hud.inventory.SlotIndexWithItemQuantity (s1.id, 1) == -1)
		{
			GameController.instance.hud.message.Show (GameController.instance.lang.Translate (Definitions.kMissingItem).Replace ("%s", s1.Title), false);
			ready = false;
		}

		if (s2 == null)
		{
			GameController.instance.sound.PlaySfx (Sfx.combineSlot);
			return;
		}

		if (GameController.instance.hud.inventory.SlotIndexWithItemQuantity (s2.id, 1) == -1)
		{
			GameController.instance.hud.message.Show (GameController.instance.lang.Translate (Definitions.kMissingItem).Replace ("%s", s2.Title), false);
			ready = false;
		}
			
		if (s3 != null)
		{
			if (GameController.instance.hud.inventory.SlotIndexWithItemQuantity (s3.id, 1) == -1)
			{
				GameController.instance.hud.message.Show (GameController.instance.lang.Translate (Definitions.kMissingItem).Replace ("%s", s3.Title), false);
				ready = false;
			}
		}

		if (!ready)
		{
			GameController.instance.sound.PlaySfx (Sfx.combineSlot);
			return;
		}

		BeginCombine ();
	}

	void BeginCombine()
	{
		// The lock set here is released only in CombineIt's tween callback or in Clear.
		canCombine = false;
        if (recipe != null)
        {
            // Random.Range(0, 100) returns 0 to 99, so a rate of 100 or more always succeeds and
            // a rate of 0 never does.
            bool success = SuccessRate(true) > Random.Range(0, 100);
            // When GameController.fingHacker is set, the roll is replaced by a 1-in-100 chance,
            // since Random.Range(0, 100) < 1 holds only for 0.
            if (GameController.fingHacker)
                success = Random.Range(0, 100) < 1;

            CombineIt(success, recipe.product, recipe.quantity, recipe.successSound, recipe.failSound);
            MyAnalytics.LogCombine(recipe.product.title);
        }
        else
        {
            // An unmatched combination always counts as a success and yields one failAsset.
            CombineIt(true, failAsset, 1, Sfx.combineSuccess, Sfx.combineFail);
        }

		GameController.instance.hud.inventory.Save ();
	}

	void CombineIt(bool success, ItemAsset product, int quantity, Sfx successSound, Sfx failSound)
	{
		// checkOnly becomes false only when a scroll is consumed, so CheckCombine then matches the
		// recipe again.
		bool checkOnly = true;
		GameController.instance.sound.PlaySfx (Sfx.combining);

		productTransform.DOShakePosition (0.75f, 8f, 10, 90f).OnComplete (() =>
			{
				// If the panel was closed during the 0.75-second shake, the result is dropped and
				// the slots are cleared.
				if (!mainContainer.activeInHierarchy)
				{
					Clear ();
					return;
				}

				canCombine = true;

				if (success)
				{
					// On success the inputs are removed only if AddToInventory accepts the
					// product; otherwise nothing is consumed and the full-inventory message shows.
					if (GameController.instance.hud.inventory.AddToInventory (product, quantity, false))
					{
						RemoveItems (s1.id, 1);
						RemoveItems (s2.id, 2);
						// The third item is consumed when no recipe matched, or when it is the
						// matched recipe's item3.
						if (s3 != null && (recipe == null || recipe.item3 == s3))
							RemoveItems (s3.id, 3);

						if (scroll != null)
						{
							checkOnly = false;
							RemoveItems (scroll.id, 4);
						}

						CheckCombine (checkOnly);
						GameController.instance.sound.PlaySfx (successSound);
					}
					else
						GameController.instance.hud.message.Show (Definitions.kInventoryFullText);
				}
				else
				{
					// On failure every placed item and the scroll lose one unit each, and one
					// failAsset is added.
					RemoveItems (s1.id, 1);
					RemoveItems (s2.id, 2);
					if (s3 != null)
						RemoveItems (s3.id, 3);

					if (scroll != null)
					{
						checkOnly = false;
						RemoveItems (scroll.id, 4);
					}

					CheckCombine (checkOnly);

					GameController.instance.hud.inventory.AddToInventory (failAsset, 1, false);
					GameController.instance.hud.message.Show (Definitions.kCombineFailed);
					GameController.instance.sound.PlaySfx (failSound);
				}
			});
	}

	/// <summary>
	/// Removes one unit of itemId; when inventory.RemoveItems returns false, the numbered slot is
	/// emptied (1 slot1, 2 slot2, 3 slotS, 4 scroll).
	/// </summary>
	void RemoveItems(int itemId, int slot)
	{
		if (!GameController.instance.hud.inventory.RemoveItems (itemId, 1))
		{
			if (slot == 1)
			{
				s1 = null;
				slot1.UpdateSlot (null);
			}
			else if (slot == 2)
			{
				s2 = null;
				slot2.UpdateSlot (null);
			}
			else if (slot == 3)
			{
				s3 = null;
				slotS.UpdateSlot (null);
			}
			else if (slot == 4)
			{
				scroll = null;
				scrollSlot.UpdateSlot (null);
			}
		}
	}
}
