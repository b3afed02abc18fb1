/*
 * Keeps a fixed grid of 25 inventory slots as a list of InventoryItem records, each mirrored by a
 * UI_InventorySlot, with the first five also shown as hotkey bar buttons that equip the slot's
 * item as the player's weapon. Drag handlers merge or swap items between the grid, HUD storage
 * slots and equipment slots, using the hoveringOver* indices as the drop target. Quantities change
 * through useQty and are read back through Quantity; DoSave copies Quantity into the saved
 * quantity field before writing with ES2, and Load rebuilds the slots from that key for the
 * current player slot. Awake must build the slots before any other method runs, since all of them
 * index the list and UI arrays directly. Several paths compare loaded, added, sold or dropped
 * amounts against limits and call goods.ManWTF when those limits are passed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class InventoryManager : MonoBehaviour
{
	/// <summary>
	/// Parent of the grid slot objects; Opened reports whether it is active in the hierarchy.
	/// </summary>
	public Transform	inventoryContainerList;
	public Transform	inventoryBarContainerList;
	
	public GameObject 	InventorySlotPrefab;
	public GameObject 	InventoryHotKeyButtonPrefab;
	
	/// <summary>
	/// SetupDraggingSlot instantiates this prefab and overwrites the two fields below with the new
	/// Image and its Transform.
	/// </summary>
	public GameObject	DraggingItemImagePrefab;
	public Image		draggingItemImage;
	public Transform	draggingItemImageTransform;
	
	/// <summary>
	/// -1 means no grid slot is under the pointer; -99 marks the trash target that the IsTrashing*
	/// methods check.
	/// </summary>
	public int			hoveringOverSlotIndex = -1;
	/// <summary>
	/// Storage, equipment and combine drop targets, each -1 when there is none; Close resets all of
	/// them.
	/// </summary>
	public int			hoveringOverStorageSlotIndex = -1;
	public int			hoveringOverEquipementSlotIndex = -1;
	public int			hoveringOverCombineSlotIndex = -1;
	
	/// <summary>
	/// Grid UI, where entry i always displays inventory[i].
	/// </summary>
	private UI_InventorySlot[]  inventorySlot;
	/// <summary>
	/// Bar buttons, where entry i shows inventory[i] for i below hotkeySlots.
	/// </summary>
	private UI_InventorySlot[]  inventoryBarSlot;
    [SerializeField]
	private UI_EquipementSlot[]	equipmentSlot;

	/// <summary>
	/// Holds the same InventoryItem object as the list entry, because the list entries are mutated
	/// through the indexer and so must be a class. It therefore follows later changes to that slot,
	/// and UseEquipped reads its asset.
	/// </summary>
	private InventoryItem 		equippedWeaponItem;
	private ItemAsset			equippedWeaponActualItem;
	
	/// <summary>
	/// The slot DropSlotItem acts on. Hotkey presses in DownSlot set it, and Close resets it.
	/// </summary>
	public int	selectedSlotIndex = -1;
	
	/// <summary>
	/// The list and both UI arrays are sized from these two counts in Awake; changing them
	/// afterwards would leave the arrays and the list out of step.
	/// </summary>
	private int  maxSlots		= 25;
	private int  hotkeySlots	=  5;
	/// <summary>
	/// Toggles between a slot index and -1 when the same hotkey is pressed twice in a row.
	/// </summary>
	private int  lastSelectedSlot = -1;
	/// <summary>
	/// Grid slot picked by a non-hotkey selection and used as the source of every split. ClearSlot
	/// resets it whichever slot it clears, and Close resets it too.
	/// </summary>
	private int  highlightedSlot = -1;
	
	/// <summary>
	/// Holds one entry per slot. An empty entry has a null asset, assetId -1, and quantity and
	/// useQty both 0.
	/// </summary>
	private List<InventoryItem> inventory = new List<InventoryItem>();
	/// <summary>
	/// Set to -1 whenever no weapon is equipped.
	/// </summary>
	private int	equippedWeaponSlot = -1;
	
	/// <summary>
	/// This asset is never stored in a slot; AddToInventory credits it to goods as gems instead.
	/// </summary>
	public ItemAsset GEM;
	/// <summary>
	/// While this is true, moves to storage and equipment are refused and SellItem is allowed.
	/// </summary>
	public bool selling;
	
	/// <summary>
	/// Set in Start so that SelectSlot plays no click before the first frame.
	/// </summary>
	private bool	started = false;
	
	/// <summary>
	/// Building here means the list and UI arrays exist before any Start method of the same scene
	/// load runs.
	/// </summary>
	void Awake()
	{
		SetupInventorySlots();
		SetupDraggingSlot();
	}

	void Start()
	{
		started = true;
	}

	/// <summary>
	/// The key carries the player slot number, so each character keeps its own inventory record.
	/// </summary>
	public string SavePath
	{
		get
		{
			return Definitions.m_CharacterSavePath + "&tag=inventory_pSlot" + GameController.instance.playerSlot;
		}
	}
	
	/// <summary>
	/// The backup key is only deleted here; no method here writes or reads it.
	/// </summary>
	public string SavePathBackup
	{
		get
		{
			return Definitions.m_CharacterSavePath + "&tag=bu_inventory_pSlot" + GameController.instance.playerSlot;
		}
	}
	
	/// <summary>
	/// Skips the charInited check that Save applies.
	/// </summary>
	public void ForceSave()
	{
		DoSave(true);
	}
	
	public void Save ()
	{
		DoSave(GameController.instance.charInited);
	}
	
	/// <summary>
	/// Does nothing when canSave is false. Otherwise it syncs each saved quantity with its live
	/// Quantity, writes the whole list, and lets each equipment slot save itself under its own key.
	/// </summary>
	void DoSave (bool canSave)
	{
		if(canSave)
		{
			for(int i = 0; i < inventory.Count; i++)
			{
				inventory[i].quantity = inventory[i].Quantity;
			}
			ES2.Save(inventory, SavePath);
			for(int i = 0; i < equipmentSlot.Length; i++)
			{
				equipmentSlot[i].Save();
			}
		}
	}
	
	/// <summary>
	/// Removes the inventory keys and each equipment key, following the equipSlot_i pattern, and
	/// then empties the grid in memory. The equipment slots in memory are left as they are.
	/// </summary>
	public void Delete()
	{
		ES2.Delete(SavePath);
		ES2.Delete(SavePathBackup);
		for(int i = 0; i < equipmentSlot.Length; i++)
		{
			ES2.Delete(Definitions.m_CharacterSavePath + "&tag=equipSlot_" + i + "_pSlot" + GameController.instance.playerSlot);
		}
		Clear();
	}
	
	public void LoadEquipment()
	{
		for(int i = 0; i < equipmentSlot.Length; i++)
		{
			equipmentSlot[i].Load();
		}
		// After the equipment slots load, the player is told to equip a null weapon, so no hotkey
		// weapon stays active.
		GameController.instance.player.EquipItem(ItemType.Weapon, null, 0);
	}
	
	/// <summary>
	/// Writes loaded entries into the existing list by position, so slot i keeps its saved place.
	/// With no saved key, every slot is emptied, and either way the bar highlight is cleared at the
	/// end.
	/// </summary>
	public void Load ()
	{
		string path = SavePath;
		if(ES2.Exists(path))
		{
			List<InventoryItem> inventoryLoad = ES2.LoadList<InventoryItem>(path);
			
			for(int i = 0;  i < inventoryLoad.Count; i++)
			{
				// Ids -1 and 0 are both treated as an empty slot.
				if(inventoryLoad[i].assetId != -1 && inventoryLoad[i].assetId != 0)
				{
					inventory[i].assetId = inventoryLoad[i].assetId;
					inventory[i].asset = GameController.instance.itemList.Item(inventory[i].assetId);
					// A stored amount larger than the stack size becomes 1. For example, 150 saved
					// against a stackSize of 99 loads as 1, while 80 loads as 80.
					inventory[i].quantity = inventoryLoad[i].quantity > inventory[i].asset.stackSize ? 1 : inventoryLoad[i].quantity;
					inventory[i].useQty = inventory[i].quantity;
				
					inventorySlot[i].UpdateSlot(inventory[i].asset.sprite, inventory[i].quantity);
                    
                    // Skipped when fingHacker is set. Each test pairs an asset id and a quantity
                    // threshold with goods.Purchased() being false and HowOldAreYou() below a
                    // bound. Several can fire for one slot: a quantity of 99 passes all three
                    // thresholds of the first group when the age bound allows.
                    if(!GameController.fingHacker)
                    {
                        if(inventory[i].assetId == 1846036)
                        {
                            if(inventory[i].quantity > 10 && !GameController.instance.goods.Purchased() && GameController.instance.HowOldAreYou() < 0.2f)
                            {
                                GameController.instance.goods.ManWTF();
                            }

                            if(inventory[i].quantity > 50 && !GameController.instance.goods.Purchased() && GameController.instance.HowOldAreYou() < 5)
                            {
                                GameController.instance.goods.ManWTF();
                            }

                            if(inventory[i].quantity >= 99 && !GameController.instance.goods.Purchased() && GameController.instance.HowOldAreYou() < 10)
                            {
                                GameController.instance.goods.ManWTF();
                            }
                        }

                        if(inventory[i].assetId == 1846035 && inventory[i].quantity > 50 && !GameController.instance.goods.Purchased() && GameController.instance.HowOldAreYou() < 4)
                        {
                            GameController.instance.goods.ManWTF();
                        }

                        if(!GameController.instance.goods.Purchased() && inventory[i].assetId == 1490879 && inventory[i].quantity > 1000 && GameController.instance.HowOldAreYou() < 4)
                        {
                            GameController.instance.goods.ManWTF();
                        }

                        if(!GameController.instance.goods.Purchased() && inventory[i].asset.type == ItemType.characterCard && inventory[i].quantity > 25 && GameController.instance.HowOldAreYou() < 3)
                        {
                            GameController.instance.goods.ManWTF();
                        }
                    }
				}
				else
				{
					// Entries saved as empty are reset fully, so nothing left from an earlier
					// session remains in that slot.
					inventory[i].assetId = -1;
					inventory[i].quantity = 0;
					inventory[i].useQty = 0;
					inventory[i].asset = null;
					inventorySlot[i].UpdateSlot(null, 0);
				}
			}
		}
		else
		{
			for(int i = 0;  i < inventory.Count; i++)
			{
				inventory[i].assetId = -1;
				inventory[i].quantity = 0;
				inventory[i].useQty = 0;
				inventory[i].asset = null;
				inventorySlot[i].UpdateSlot(null, 0);
			}
		}
		// Only the bar highlights are cleared here; grid highlights are left as they are.
		DeselectAll(true);
	}
	
	/// <summary>
	/// Each pass creates one grid slot and one list entry with the same index. For the first
	/// hotkeySlots passes it also creates a bar button with that index, and sets hotKeyOf on the
	/// grid slot.
	/// </summary>
	private void SetupInventorySlots()
	{
		inventorySlot 		= new UI_InventorySlot[maxSlots];
		inventoryBarSlot	= new UI_InventorySlot[hotkeySlots];
		
		//setup inventory slots
		for(int i = 0; i < maxSlots; i++)
		{
			GameObject s = GameObject.Instantiate(InventorySlotPrefab);
			s.transform.SetParent(inventoryContainerList, false);
			s.name = "Slot_" + i;
			
			inventorySlot[i] = s.GetComponent<UI_InventorySlot>();
			inventorySlot[i].isHotKey = false;
			inventorySlot[i].slotIndex = i;
			
			inventory.Add(new InventoryItem());
			
			if(i < hotkeySlots)
			{
				s = GameObject.Instantiate(InventoryHotKeyButtonPrefab);
				s.transform.SetParent(inventoryBarContainerList, false);
				
				inventoryBarSlot[i] = s.GetComponent<UI_InventorySlot>();
				inventoryBarSlot[i].isHotKey = true;
				inventoryBarSlot[i].slotIndex = i;
				inventorySlot[i].hotKeyOf = this;
				s.name = "Slot_" + i;
			}
		}
	}

	/// <summary>
	/// Resets the drag targets, the selection, the highlight and selling mode. The equipped weapon,
	/// lastSelectedSlot and the slot visuals are left as they are.
	/// </summary>
	public void Close()
	{
		selectedSlotIndex = -1;
		hoveringOverStorageSlotIndex = -1;
		hoveringOverEquipementSlotIndex = -1;
		hoveringOverCombineSlotIndex = -1;
		hoveringOverSlotIndex = -1;
		highlightedSlot = -1;
		selling = false;
	}
	
	private void SetupDraggingSlot()
	{
		GameObject s = GameObject.Instantiate(DraggingItemImagePrefab);
		// The drag image is parented to this object's parent rather than to either container list,
		// and stays disabled until a drag shows it.
		s.transform.SetParent(transform.parent, false);
		
		draggingItemImage = s.GetComponent<Image>();
		draggingItemImageTransform = s.transform;
		
		draggingItemImage.enabled = false;
	}
	
	/// <summary>
	/// Returns true when the item was stored or credited. Gems never use a slot. Otherwise the
	/// first stack with room, or else the first empty slot, receives the items. It returns false
	/// when no slot fits, with nothing changed.
	/// </summary>
	public bool AddToInventory(ItemAsset item, int quantity, bool silent = false)
	{
		if(item == null)
			return false;
		
		if(item == GEM)
		{
			if(!silent)
				GameController.instance.hud.message.Show(GameController.instance.lang.Translate("Looted").Replace("%s", item.Title), false);

			GameController.instance.goods.AddGem(quantity);
			GameController.instance.sound.PlaySfx(Sfx.gem);
			return true;
		}

		// Applies only while HowOldAreYou() is below 0.1 and nothing has been purchased, and only
		// to the listed asset ids.
		if(GameController.instance.HowOldAreYou() < 0.1f && !GameController.instance.goods.Purchased())
        {
			if(item.id == -199992 || item.id == 267885 || item.id == 267894 || item.id == 267893)
				GameController.instance.goods.ManWTF();
        }

		int slot = GetSameOrEmptySlot(item, quantity);

		if(slot != -1)
		{
			// This check runs only when a slot was found, so refused adds never count.
			if(quantity > item.stackSize)
				violationC++;

			if(violationC >= 5)
				GameController.instance.goods.ManWTF();

			inventory[slot].assetId 	= item.id;
			inventory[slot].asset 		= item;
			// Adds to what the slot already holds; for example, a stack of 40 receiving 15 becomes
			// 55.
			inventory[slot].useQty = inventory[slot].Quantity + quantity;
			inventorySlot[slot].UpdateSlot(item.sprite, inventory[slot].Quantity);

			if(!GameController.fingHacker && GameController.instance.goods.Gems < 0)
			{
				GameController.instance.goods.ManWTF();
			}

			if(!silent)
				GameController.instance.hud.message.Show(GameController.instance.lang.Translate("Looted").Replace("%s", item.Title), false);

			// A character card also unlocks its character, and more than 3 cards in one add calls
			// ManWTF.
			if(item.type == ItemType.characterCard)
			{
				//unlock characters
				GameController.instance.hud.characterCreate.UnlockCharacter(item.character);
				GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kUnlockedCharacter).Replace("%s", item.Title), false);
				GameController.instance.sound.PlaySfx(Sfx.bossEnd);

				if(quantity > 3)
					GameController.instance.goods.ManWTF();
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Counts successful adds whose quantity exceeded the stack size. It is only ever incremented,
	/// so from the fifth such add onward every successful add calls ManWTF, whatever its size.
	/// </summary>
	int violationC = 0;
	
	/// <summary>
	/// Subtracts each slot's quantity from max and fails as soon as the remainder drops below zero.
	/// With max 10, slots holding 4 and 6 give true, and 4 and 7 give false.
	/// </summary>
	public bool ItemCountUnder(int max)
	{
		for(int i = 0; i < maxSlots; i++)
		{
			max -= inventory[i].Quantity;

			if(max < 0)
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns true once req empty slots have been counted. A req of 0 or less is met on the first
	/// slot; for example, req 3 with empty slots 2, 5 and 9 returns true at slot 9.
	/// </summary>
	public bool EmptySlotsOver(int req)
	{
		//count empty slots
		for(int i = 0; i < maxSlots; i++)
		{
			if(inventory[i].asset == null)
				req--;

			if(req <= 0)
				return true;
		}
		return false;
	}
	
	void SplitStack (int fromSlot, int toSlot, int size)
	{
		// Its callers always pass highlightedSlot as fromSlot, so the copied asset is the source's
		// own. The target gets exactly size, and the source loses size.
		inventory[toSlot].assetId = inventory[highlightedSlot].assetId;
		inventory[toSlot].asset = inventory[highlightedSlot].asset;
		inventory[toSlot].useQty = size;
		inventorySlot[toSlot].UpdateSlot(inventory[toSlot].Sprite, size);

		inventory[fromSlot].useQty -= size;

		inventorySlot[fromSlot].UpdateSlot(inventory[fromSlot].Sprite, inventory[fromSlot].Quantity);
	}
	
	/// <summary>
	/// The highlight check comes before the full-inventory check, so with both failing only the
	/// select-to-split message shows.
	/// </summary>
	public void SplitStackOne()
	{
		GameController.instance.sound.PlayClick();
		
		int emptySlot = GetEmptySlot();
		if(highlightedSlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
			return;
		}
		
		if(emptySlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
			return;
		}
			
		// The strict comparison keeps at least one item in the source; a stack of exactly 1 is
		// never split.
		if(inventory[highlightedSlot].Quantity > 1)
		{
			SplitStack(highlightedSlot, emptySlot, 1);
		}
	}
	
	/// <summary>
	/// The same as SplitStackOne with a split of 10, so a stack must hold at least 11.
	/// </summary>
	public void SplitStackTen()
	{
		GameController.instance.sound.PlayClick();
		int emptySlot = GetEmptySlot();
		
		if(highlightedSlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
			return;
		}
		
		if(emptySlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
			return;
		}
			
		if(inventory[highlightedSlot].Quantity > 10)
		{
			SplitStack(highlightedSlot, emptySlot, 10);
		}
	}
	
	/// <summary>
	/// Moves 100 items, and only from a stack of at least 101.
	/// </summary>
	public void SplitStackHundred()
	{
		GameController.instance.sound.PlayClick();
		int emptySlot = GetEmptySlot();
		if(highlightedSlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
			return;
		}
		
		if(emptySlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
			return;
		}
			
		if(inventory[highlightedSlot].Quantity > 100)
		{
			SplitStack(highlightedSlot, emptySlot, 100);
		}
	}
	
	/// <summary>
	/// Moves 1000 items, and only from a stack of at least 1001.
	/// </summary>
	public void SplitStackThousand()
	{
		GameController.instance.sound.PlayClick();
		int emptySlot = GetEmptySlot();
		if(highlightedSlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
			return;
		}
		
		if(emptySlot == -1)
		{
			GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
			return;
		}
			
		if(inventory[highlightedSlot].Quantity > 1000)
		{
			SplitStack(highlightedSlot, emptySlot, 1000);
		}
	}
	
	/// <summary>
	/// Returns the lowest index with a null asset, or -1 when all 25 slots are used.
	/// </summary>
	private int GetEmptySlot()
	{
		//check for unused
		for(int i = 0; i < maxSlots; i++)
		{
			if(inventory[i].asset == null)
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// A matching stack wins over an empty slot even when the stack comes later. With stackSize 99
	/// and qty 5, a stack of 90 at slot 7 is chosen over an empty slot 0, while a stack of 95 (100
	/// &gt; 99) is skipped and slot 0 is returned. Items that cannot stack only ever get an empty
	/// slot.
	/// </summary>
	public int GetSameOrEmptySlot(ItemAsset item, int qty = 1)
	{
		int empty = -1;
		
		//check for same, with free space 
		for(int i = 0; i < maxSlots; i++)
		{
			if((inventory[i].asset == item) || (inventory[i].asset != null && inventory[i].assetId == item.id))
			{
				if(item.stackable && inventory[i].Quantity + qty <= item.stackSize)
					return i;
			}
			
			if((inventory[i].asset == null && empty == -1))
			{
				empty = i;
			}
		}
		return empty;
	}
	
	/// <summary>
	/// Sums the item's quantity over all slots, so amounts split across stacks count together.
	/// </summary>
	public bool HaveItems (int id, int quantity)
	{
		int qty = 0;
		for(int i = 0; i < maxSlots; i++)
		{
			//check for the id's
			if(inventory[i].assetId == id)
			{
				qty += inventory[i].Quantity;
			}
		}

		if(qty >= quantity)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Walks from the last slot to the first. For example, with id X holding 3 in slot 20 and 5 in
	/// slot 10, a request for 6 empties slot 20 and leaves 2 in slot 10. The result is true only
	/// when the final slot still holds items, or, for items that cannot stack, when any of that id
	/// remains. A shortfall empties every matching slot and returns false.
	/// </summary>
	public bool RemoveItems (int id, int quantity)
	{
		int remaining = quantity;
		bool have = false;
		for(int i = maxSlots - 1; i >= 0; i--)
		{
			//check for the id's
			if(inventory[i].assetId == id)
			{
				if(inventory[i].Quantity >= remaining)
				{
					// Read before the removal, because RemoveItemsFromSlot may clear the slot and
					// null its asset.
					bool stackable = inventory[i].asset.stackable;
					if(RemoveItemsFromSlot(i, remaining))
					{
						have = true;
					}
					
					if(!stackable)
					{
						//check remain
						have = HaveItems(id, 1);
					}
					break;					
				}
				else
				{
					remaining -= inventory[i].Quantity;
					RemoveItemsFromSlot(i, inventory[i].Quantity);
				}
			}
		}
		return have;		
	}
	
	/// <summary>
	/// Only a single slot holding the whole qty counts; amounts split across slots are ignored.
	/// </summary>
	public int SlotIndexWithItemQuantity(int itemId, int qty)
	{
		for(int i = 0; i < inventory.Count; i++)
		{
			if(inventory[i].assetId == itemId)
			{
				if(inventory[i].Quantity >= qty)
				{
					return i;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Returns false when the slot ran out and was cleared through ClearSlot, which also unequips
	/// it and unsummons a pet. It returns true while items remain.
	/// </summary>
	public bool RemoveItemsFromSlot(int slotIndex, int qty)
	{
		inventory[slotIndex].useQty -= qty;
		int quantity = inventory[slotIndex].Quantity;
		inventorySlot[slotIndex].UpdateSlot(null, quantity);
		if(quantity <= 0)
		{
			ClearSlot(slotIndex, false);
			return false;
		}
		return true;
	}
	
	public bool Opened {
		get {
			return inventoryContainerList.gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// Returns null for an empty slot.
	/// </summary>
	public ItemAsset GetItemAtSlot(int slot)
	{
		if(inventory[slot].asset != null)
		{
			return inventory[slot].asset;
		}
		return null;
	}
	
	/// <summary>
	/// Requires an equipped hotkey weapon; it plays that item's used sound and consumes one of it
	/// from the equipped slot.
	/// </summary>
	public void UseEquipped()
	{
		GameController.instance.sound.PlaySfx(equippedWeaponItem.asset.usedSound);
		RemoveItemsFromSlot(equippedWeaponSlot, 1);
	}
	
	/// <summary>
	/// Returns true when the item was dropped or the limit response ran, and false when the drop is
	/// refused with a message.
	/// </summary>
	public bool DropSlotItem ()
	{
		if(GameController.fingHacker || GameController.UFO)
		{
			GameController.instance.hud.message.Show(Definitions.kCantDropText, true);
			return false;
		}

		// An empty selected slot, such as one just dropped, is refused like an undiscardable item.
		if(selectedSlotIndex >= 0 && selectedSlotIndex < inventory.Count && inventory[selectedSlotIndex].asset != null && inventory[selectedSlotIndex].asset.discardable)
		{
			// An undiscardable item, or a stack above its stack size, keeps the item and calls
			// ManWTF with an analytics log.
			if(GameController.instance.undiscardlist.ContainsItem(inventory[selectedSlotIndex].asset) || inventory[selectedSlotIndex].Quantity > inventory[selectedSlotIndex].asset.stackSize)
			{
				GameController.instance.hud.message.Show(Definitions.kCantDropText, true);

				GameController.instance.goods.ManWTF();
				MyAnalytics.LogWTF(GameController.instance.uid, " Discard Over");

				// Online, the game is saved and the network disconnected; the method still returns
				// true with the item kept.
				if(!PhotonNetwork.offlineMode)
				{
					GameController.instance.SaveNoSync();
					GameController.instance.networkManager.Disconnect();
				}
				return true;
			}

			// The sign of the horizontal value follows the way the player faces. The slot is then
			// cleared and saved, so the drop cannot be reloaded.
			GameController.instance.dropManager.DropItem(GameController.instance.player.Position, GameController.instance.player.Left ? -270 : 270, 250, inventory[selectedSlotIndex].asset, inventory[selectedSlotIndex].Quantity, 0, false);
			
			ClearSlot(selectedSlotIndex, true);
			
			Save();
			return true;
		}
		else
		{
			GameController.instance.hud.message.Show(Definitions.kCantDropText, true);
			
			return false;
		}
	}
	
	/// <summary>
	/// Asks the player to equip the slot's asset as the weapon, passing the slot index along.
	/// </summary>
	public bool UseSlot(int slotIndex)
	{
		GameController.instance.player.EquipItem(ItemType.Weapon, inventory[slotIndex].asset, slotIndex);
		return false;
	}
	
	/// <summary>
	/// Handles a press on a slot and returns false for an empty one. A hotkey press equips the
	/// item, while a grid press highlights it, shows its info and feeds the sell or trade screen.
	/// </summary>
	public bool DownSlot(int slotIndex, bool isHotKey)
	{
		if(inventory[slotIndex].asset != null)		
		{
			selling = false;
			hoveringOverStorageSlotIndex = -1;
			if(isHotKey)
			{
				DeselectAll(true);
				// Pressing the same hotkey twice sets lastSelectedSlot back to -1.
				if(lastSelectedSlot == slotIndex)
					lastSelectedSlot = -1;
				else
					lastSelectedSlot = slotIndex;
				
				selectedSlotIndex = slotIndex;
				SelectSlot(slotIndex, true, true);
			}
			else
			{
				GameController.instance.hud.storage.DeselectAll();
				GameController.instance.hud.itemInfo.Show(inventory[slotIndex].asset);
				DeselectAll(false);
				SelectSlot(slotIndex, false, true);

				int qty = inventory[slotIndex].Quantity;

				// The sell screen is shown the full stack price; for example, a sellPrice of 12
				// with 5 items shows 60. The trade screen is checked only when the sell screen is
				// inactive.
				if(GameController.instance.hud.sellScreen.Active)
				{
					GameController.instance.hud.sellScreen.SetPrice(inventory[slotIndex].asset.sellPrice * qty);
				}
				else if(GameController.instance.hud.trade.Active)
				{
					GameController.instance.hud.trade.SetItem(inventory[slotIndex].asset, qty);
				}
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Does nothing when both flags are false. For storage it first clears the bar highlights.
	/// </summary>
	public void ShowItemInfo(int slotIndex, bool equipment, bool storage)
	{
		if(equipment)
		{
			GameController.instance.hud.itemInfo.Show(equipmentSlot[slotIndex].ItemAsset);
		}
		else if(storage)
		{
			DeselectAll(true);
			GameController.instance.hud.itemInfo.Show(GameController.instance.hud.storage.Items(slotIndex).asset);
			GameController.instance.hud.storage.SelectSlot(slotIndex, true);
		}
	}
	
	/// <summary>
	/// Valid only for indices below hotkeySlots, since the bar array has no other entries.
	/// </summary>
	public void UpdateHotKey(int slotIndex)
	{
		inventoryBarSlot[slotIndex].UpdateSlot(inventory[slotIndex].Sprite, inventory[slotIndex].Quantity);
	}
	
	public bool Placeable
	{
		get
		{
			return lastPlaceable;
		}
	}
	
	private bool lastPlaceable = false;
	
	public bool PlaceSlot(int slotIndex, Vector3 target, bool canPlace = false)
	{
		return true;
	}
	
	/// <summary>
	/// Clears the grid slot only when the drop target is the trash marker, then resets the target
	/// to -1.
	/// </summary>
	public bool IsTrashingItem(int slotIndex)
	{
		if(hoveringOverSlotIndex == -99)
		{
			ClearSlot(slotIndex);
			GameController.instance.sound.PlaySfx(Sfx.coin);
			hoveringOverSlotIndex = -1;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Trashing an equipment slot unequips it; the equipment slot itself clears its contents.
	/// </summary>
	public bool IsTrashingItemFromEquip(int slotIndex)
	{
		if(hoveringOverSlotIndex == -99)
		{
			UnequipEquipmentSlot(slotIndex);
			hoveringOverSlotIndex = -1;
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Empties the storage slot and refreshes its display.
	/// </summary>
	public bool IsTrashingItemFromStorage(int slotIndex)
	{
		if(hoveringOverSlotIndex == -99)
		{
			GameController.instance.hud.storage.ClearSlot(slotIndex);
			GameController.instance.hud.storage.UpdateSlot(slotIndex, true);
			GameController.instance.sound.PlaySfx(Sfx.coin);
			hoveringOverSlotIndex = -1;
			
			return true;
		}
		
		return false;
	}
	
	public void UpdateInventory(int slotIndex)
	{
		inventorySlot[slotIndex].UpdateSlot(inventory[slotIndex].Sprite, inventory[slotIndex].Quantity);
	}

	/// <summary>
	/// Uses ClearSlot for each slot, so equipped weapons are unequipped and pets unsummoned along
	/// the way.
	/// </summary>
	public void Clear()
	{
		for(int i = 0; i < inventory.Count; i++)
		{
			ClearSlot(i);
		}
	}
	
	/// <summary>
	/// Clears only the equipment slots; the player is not told to unequip anything here.
	/// </summary>
	public void ClearEquipped()
	{
		for(int i = 0; i < equipmentSlot.Length; i++)
		{
			equipmentSlot[i].ClearSlot();
		}
	}
	
	/// <summary>
	/// The order matters: the weapon is unequipped and the pet unsummoned while the slot still
	/// holds its assetId, and only then are its fields reset.
	/// </summary>
	private void ClearSlot(int slot, bool discarding = false)
	{
		//clear the hud selection
		if(equippedWeaponSlot == slot)
		{
			UnequipWeaponSlot(slot);
		}
		DeselectSlot(slot);
		if(lastSelectedSlot == slot)
			lastSelectedSlot = -1;
		
		if(inventory[slot].asset != null && inventory[slot].asset.Pet)
		{
			if(GameController.instance.player != null)
				GameController.instance.player.UnsummonPet(inventory[slot].assetId, false);
		}

		// Reset no matter which slot was cleared, so any pending split loses its source.
		highlightedSlot = -1;
		inventory[slot].asset = null;
		inventory[slot].assetId = -1;
		inventory[slot].quantity = 0;
		inventory[slot].useQty = 0;
		inventorySlot[slot].UpdateSlot(null, 0);
	}
	
	/// <summary>
	/// Ignores empty slots. A hotkey selection marks the bar button and equips the weapon; a grid
	/// selection highlights the slot and becomes the split source.
	/// </summary>
	private void SelectSlot(int slotIndex, bool hotKey, bool sound = true)
	{
		//no item found
		if(inventory[slotIndex].asset == null)
			return;
		
		if(started && sound)
		{
			GameController.instance.sound.PlayClick();
		}
		
		if(hotKey)
		{
			// Hotkey selections for slots at or beyond hotkeySlots do nothing.
			if(slotIndex < hotkeySlots)
			{
				inventoryBarSlot[slotIndex].Select(true);
				EquipWeaponItem(slotIndex);
				UseSlot(slotIndex);
			}
		}
		else
		{
			if(slotIndex < maxSlots)
			{
				inventorySlot[slotIndex].Select(true);
				highlightedSlot = slotIndex;
			}
		}
	}
	
	/// <summary>
	/// The bar button is touched only for indices with one.
	/// </summary>
	private void DeselectSlot(int slotIndex)
	{
		if(slotIndex < hotkeySlots)
			inventoryBarSlot[slotIndex].Select(false);
			
		inventorySlot[slotIndex].Select(false);
	}
	
	/// <summary>
	/// Clears either the bar or the grid, never both in one call.
	/// </summary>
	private void DeselectAll(bool hotKey)
	{
		if(hotKey)
		{
			for(int i = 0; i < inventoryBarSlot.Length; i++)
			{
				inventoryBarSlot[i].Select(false);
			}
		}
		else
		{
			for(int i = 0; i < inventorySlot.Length; i++)
			{
				inventorySlot[i].Select(false);
			}
		}
	}
	
	/// <summary>
	/// Clears the equipment slot display and tells the player to equip null for that slot's type.
	/// </summary>
	private void UnequipEquipmentSlot(int slotIndex)
	{
		equipmentSlot[slotIndex].UpdateSlot(null);
		GameController.instance.sound.PlaySfx(Sfx.coin);
		GameController.instance.player.EquipItem(equipmentSlot[slotIndex].slotType, null, slotIndex);
	}
	
	/// <summary>
	/// Acts only when the slot is the equipped one. The player is told only if an asset was cached
	/// and a player exists; the cached fields are cleared either way.
	/// </summary>
	private void UnequipWeaponSlot(int slotIndex)
	{
		//make sure weapon slot is same as selected
		if(equippedWeaponSlot == slotIndex)
		{
			//unequip previous item
			if(equippedWeaponActualItem != null && GameController.instance.player != null)
			{
				GameController.instance.player.EquipItem(ItemType.Weapon, null, slotIndex);
			}
			equippedWeaponSlot = -1;
			equippedWeaponItem = null;
			equippedWeaponActualItem = null;
		}
	}
	
	private void EquipWeaponItem(int slotIndex)
	{
		//cache the last equipped weapon
		equippedWeaponSlot = slotIndex;
		// Caches the list entry itself, so later changes to the slot show through this reference.
		equippedWeaponItem = inventory[equippedWeaponSlot];
		equippedWeaponActualItem = inventory[slotIndex].asset;
	}
	
	/// <summary>
	/// Drops a grid item onto another grid slot. Same-id stackable items that fit merge into the
	/// target and the source is cleared; anything else swaps.
	/// </summary>
	public bool MoveItemFrom (int fromIndex)
	{
		if(hoveringOverSlotIndex != -1 && fromIndex != hoveringOverSlotIndex && inventory[fromIndex].asset != null)
		{
			int itemId = inventory[hoveringOverSlotIndex].assetId;
			ItemAsset remainingItem = inventory[hoveringOverSlotIndex].asset;
			int remainingQty = inventory[hoveringOverSlotIndex].Quantity;
			int qty = inventory[fromIndex].Quantity;

			// The id test runs first, so an empty target, with id -1, goes to the swap branch
			// without its null asset being read.
			if(itemId == inventory[fromIndex].assetId && inventory[hoveringOverSlotIndex].asset.stackable && remainingQty + qty <= remainingItem.stackSize)
			{
				inventory[hoveringOverSlotIndex].useQty += qty;
				
				UpdateInventory(hoveringOverSlotIndex);
				ClearSlot(fromIndex);
			}
			else
			{							
				// Dropping onto an empty slot moves the item and leaves the source with id -1,
				// quantity 0 and a null asset.
				inventory[hoveringOverSlotIndex].assetId = inventory[fromIndex].assetId;
				inventory[hoveringOverSlotIndex].useQty = qty;
				inventory[hoveringOverSlotIndex].asset = inventory[fromIndex].asset;
				
				inventory[fromIndex].assetId = itemId;
				inventory[fromIndex].useQty = remainingQty;
				inventory[fromIndex].asset = remainingItem;
				
				inventorySlot[hoveringOverSlotIndex].UpdateSlot(inventory[hoveringOverSlotIndex].Sprite, qty);
				inventorySlot[fromIndex].UpdateSlot(inventory[fromIndex].Sprite, remainingQty);
			}
			
			bool playSound = true;
			
			// If the dragged item was the equipped weapon, it is re-equipped when it lands in the
			// bar and unequipped otherwise. If it landed on the equipped slot, that weapon is
			// unequipped.
			if(fromIndex == equippedWeaponSlot)
			{
				if(hoveringOverSlotIndex < hotkeySlots)
				{
					// The sound is played once here and suppressed for the highlight below.
					SelectSlot(hoveringOverSlotIndex, true, playSound);
					playSound = false;
				}
				else
				{
					UnequipWeaponSlot(fromIndex);
				}					
			}
			
			else if(hoveringOverSlotIndex == equippedWeaponSlot)
			{
                // These ids in a bar slot also call InventoryFucker before unequipping.
                if(itemId == 1846034 || itemId == 1846035 || itemId == 1846036)
                {
					if(hoveringOverSlotIndex <= 4)
						GameController.instance.InventoryFucker();
                }

				UnequipWeaponSlot(hoveringOverSlotIndex);
			}
			
			// The target is highlighted only while the grid is open.
			DeselectSlot(fromIndex);
			if(Opened)
			{
				//highlight item at new position
				SelectSlot(hoveringOverSlotIndex, false, playSound);
			}

			return true;
		}

		return false; 
	}

	/// <summary>
	/// Moves a grid item into the hovered storage slot, refused while selling. A fitting same-id
	/// stack merges, and anything else swaps with the storage item.
	/// </summary>
	public bool MoveItemToStorage (int fromIndex)
	{
		if(hoveringOverStorageSlotIndex != -1 && !selling && inventory[fromIndex].asset != null)
		{
			int itemId = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId;
			int itemQty = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).Quantity;
			ItemAsset itemAsset = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset;
			
			int qty = inventory[fromIndex].Quantity;
			// The fit is checked against the inventory item's stack size.
			if(itemId == inventory[fromIndex].assetId && itemAsset.stackable && itemQty + qty <= inventory[fromIndex].asset.stackSize)
			{
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty += qty;
				ClearSlot(fromIndex);
				GameController.instance.hud.storage.UpdateSlot(hoveringOverStorageSlotIndex, true);
			}
			else
			{			
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId = inventory[fromIndex].assetId;
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty = qty;
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset = inventory[fromIndex].asset;

				// A pet leaving the inventory is unsummoned.
				if(inventory[fromIndex].asset.Pet)
				{
					GameController.instance.player.UnsummonPet(inventory[fromIndex].assetId, false);
				}

				inventory[fromIndex].assetId = itemId;
				inventory[fromIndex].useQty = itemQty;
				inventory[fromIndex].asset = itemAsset;

				GameController.instance.hud.storage.UpdateSlot(hoveringOverStorageSlotIndex, true);
				// The returned item's sprite is looked up by id, since storage records carry no
				// sprite here.
				inventorySlot[fromIndex].UpdateSlot(GameController.instance.itemList.Sprite(inventory[fromIndex].assetId), itemQty);
			}
			
			if(fromIndex == equippedWeaponSlot)
			{
				UnequipWeaponSlot(fromIndex);
			}
			
			DeselectSlot(fromIndex);
			GameController.instance.sound.PlayClick();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Moves a storage item onto the hovered grid slot; for an empty target the id test fails first
	/// and the items swap.
	/// </summary>
	public bool MoveItemToInventory (int fromIndex)
	{
		if(hoveringOverSlotIndex != -1 && GameController.instance.hud.storage.Items(fromIndex).asset != null)
		{
			int itemId = GameController.instance.hud.storage.Items(fromIndex).assetId;
			int itemQty = GameController.instance.hud.storage.Items(fromIndex).Quantity;
			ItemAsset itemAsset = GameController.instance.hud.storage.Items(fromIndex).asset;
			
			int qty = inventory[hoveringOverSlotIndex].Quantity;
			int otherItemId = inventory[hoveringOverSlotIndex].assetId; 
			if(itemId == inventory[hoveringOverSlotIndex].assetId && itemAsset.stackable && itemQty + qty <= inventory[hoveringOverSlotIndex].asset.stackSize)
			{
				inventory[hoveringOverSlotIndex].useQty += itemQty;

				UpdateInventory(hoveringOverSlotIndex);
				GameController.instance.hud.storage.ClearSlot(fromIndex);
				GameController.instance.hud.storage.UpdateSlot(fromIndex, true);
			}
			else
			{
				GameController.instance.hud.storage.Items(fromIndex).assetId = inventory[hoveringOverSlotIndex].assetId;
				GameController.instance.hud.storage.Items(fromIndex).useQty = qty;
				GameController.instance.hud.storage.Items(fromIndex).asset = inventory[hoveringOverSlotIndex].asset;

				inventory[hoveringOverSlotIndex].assetId = itemId;
				inventory[hoveringOverSlotIndex].useQty = itemQty;
				inventory[hoveringOverSlotIndex].asset = itemAsset;

				GameController.instance.hud.storage.UpdateSlot(fromIndex, true);
				inventorySlot[hoveringOverSlotIndex].UpdateSlot(GameController.instance.itemList.Sprite(inventory[hoveringOverSlotIndex].assetId), itemQty);
			}
			
			if(hoveringOverSlotIndex == equippedWeaponSlot)
			{
                // The same ids-in-bar test as in MoveItemFrom, using the id that was in the grid
                // slot.
                if(otherItemId == 1846034 || otherItemId == 1846035 || otherItemId == 1846036)
                {
					if(hoveringOverSlotIndex <= 4)
						GameController.instance.InventoryFucker();
                }

				UnequipWeaponSlot(hoveringOverSlotIndex);
			}
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Merges or swaps two storage slots and then refreshes both.
	/// </summary>
	public bool MoveItemFromStoreToStore(int fromIndex)
	{
		if(hoveringOverStorageSlotIndex != -1 && fromIndex != hoveringOverStorageSlotIndex && GameController.instance.hud.storage.Items(fromIndex).asset != null)
		{
			int itemId = GameController.instance.hud.storage.Items(fromIndex).assetId;
			int itemQty = GameController.instance.hud.storage.Items(fromIndex).Quantity;
			ItemAsset itemAsset = GameController.instance.hud.storage.Items(fromIndex).asset;
			
			int otherQty = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).Quantity;
			if(itemId == GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId && itemQty + otherQty <= itemAsset.stackSize && itemAsset.stackable)
			{
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty += itemQty;
				GameController.instance.hud.storage.ClearSlot(fromIndex);
			}
			else
			{
				GameController.instance.hud.storage.Items(fromIndex).assetId = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId;
				GameController.instance.hud.storage.Items(fromIndex).useQty = otherQty;
				GameController.instance.hud.storage.Items(fromIndex).asset = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset;
				
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId = itemId;
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty = itemQty;
				GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset = itemAsset;
			}
			
			GameController.instance.hud.storage.UpdateSlot(fromIndex, false);
			GameController.instance.hud.storage.UpdateSlot(hoveringOverStorageSlotIndex, true);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Equip() must accept the asset before the swap, and it runs on every call that gets past the
	/// first two conditions. The previously equipped item goes back to the grid slot, and the
	/// player equips the new one.
	/// </summary>
	public bool MoveItemToEquip(int fromIndex)
	{
		if(hoveringOverEquipementSlotIndex != -1  && !selling && equipmentSlot[hoveringOverEquipementSlotIndex].Equip(inventory[fromIndex].asset))
		{
			//swap from inventory to equipment
			InventoryItem fromEquipment = equipmentSlot[hoveringOverEquipementSlotIndex].InventoryItem;
			
			int itemId = fromEquipment.assetId;
			int qty = fromEquipment.Quantity;
			ItemAsset remainingAsset = fromEquipment.asset;
			
			fromEquipment.assetId = inventory[fromIndex].assetId;
			fromEquipment.useQty = inventory[fromIndex].Quantity;
			fromEquipment.asset = inventory[fromIndex].asset;
			
			inventory[fromIndex].assetId = itemId;
			inventory[fromIndex].useQty = qty;
			inventory[fromIndex].asset = remainingAsset;
			
			equipmentSlot[hoveringOverEquipementSlotIndex].UpdateSlot(fromEquipment.Sprite);
			inventorySlot[fromIndex].UpdateSlot(inventory[fromIndex].Sprite, inventory[fromIndex].Quantity);
			
			GameController.instance.player.EquipItem(equipmentSlot[hoveringOverEquipementSlotIndex].slotType, fromEquipment.asset, hoveringOverEquipementSlotIndex);
			
			DeselectSlot(fromIndex);
			GameController.instance.sound.PlayClick();

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Allowed when the grid target is empty or holds the same item type. Dropping onto an empty
	/// slot leaves the equipment slot empty and tells the player to equip null for it.
	/// </summary>
	public bool MoveEquipToInventory (int fromIndex)
	{
		if(hoveringOverSlotIndex != -1 && equipmentSlot[fromIndex].ItemAsset != null)
		{
			ItemAsset item = GetItemAtSlot(hoveringOverSlotIndex);

			InventoryItem fromEquipment = equipmentSlot[fromIndex].InventoryItem;
		
			if(item == null || item.type == fromEquipment.asset.type)
			{
				int itemId = inventory[hoveringOverSlotIndex].assetId;
				int qty = inventory[hoveringOverSlotIndex].Quantity;
				ItemAsset remainingAsset = inventory[hoveringOverSlotIndex].asset;
				
				inventory[hoveringOverSlotIndex].assetId = fromEquipment.assetId;
				inventory[hoveringOverSlotIndex].useQty = fromEquipment.Quantity;
				inventory[hoveringOverSlotIndex].asset = fromEquipment.asset;

				fromEquipment.assetId = itemId;
				fromEquipment.useQty = qty;
				fromEquipment.asset = remainingAsset;
				
				inventorySlot[hoveringOverSlotIndex].UpdateSlot(inventory[hoveringOverSlotIndex].Sprite, inventory[hoveringOverSlotIndex].Quantity);
				equipmentSlot[fromIndex].UpdateSlot(fromEquipment.Sprite);

				GameController.instance.player.EquipItem(equipmentSlot[fromIndex].slotType, fromEquipment.asset, fromIndex);
				GameController.instance.sound.PlayClick();
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Sells the whole stack for sellPrice times quantity in the currency item, only in selling
	/// mode and for sellable items.
	/// </summary>
	public bool SellItem(int fromIndex)
	{
		if(selling  && inventory[fromIndex].asset != null)
		{
			if(inventory[fromIndex].asset.sellable)
			{
				int qty = inventory[fromIndex].Quantity;
				// More than 777 items calls ManWTF and logs, but the sale still goes ahead.
				if(qty > 777)
				{
					GameController.instance.goods.ManWTF();
					MyAnalytics.LogWTF(GameController.instance.uid, "inv777Hack");
				}
				GameController.instance.sound.PlaySfx(Sfx.sell);

				// The sale is paid as the currency item, so the payment needs a free slot or a
				// matching stack with room; without it the item is kept.
				int price = inventory[fromIndex].asset.sellPrice * qty;
				if(!AddToInventory(GameController.instance.itemList.currency, price))
					return false;
				
				ClearSlot(fromIndex);
				return true;
			}
			else
				GameController.instance.hud.message.Show(Definitions.kCantSellText, true);
		}
		
		return false;
	}
	
	/// <summary>
	/// Passes the asset to the combine screen only; the inventory slot keeps its item.
	/// </summary>
	public bool AddToCombine(int fromIndex)
	{
		if(hoveringOverCombineSlotIndex != -1)
		{
			GameController.instance.hud.combine.AddToCombine(hoveringOverCombineSlotIndex, inventory[fromIndex].asset);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns -1 for an empty slot.
	/// </summary>
	public int InventorySlotItemId(int i)
	{
		return inventory[i].assetId;
	}
	
	/// <summary>
	/// Returns the live Quantity, not the saved quantity field.
	/// </summary>
	public int InventorySlotItemQty(int i)
	{
		return inventory[i].Quantity;
	}
}
