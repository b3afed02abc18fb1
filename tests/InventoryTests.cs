/*
 * Drives the inventory through host commands, the same entry points the input would use, then
 * checks slots, messages, stats, storage and saved entries. Each test starts with EnterTown, so a
 * hero exists and a single player game runs on an empty save folder. A Relaunch in mid-test
 * reloads from that folder to show what was kept. Move, equip, storage and trash calls take only
 * the source index and read their target from a hover field, so the matching Hover must come
 * first. Every test ends by asserting that Engine.Errors stayed empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Twenty-five inventory slots are in play here: once slots 4 through 24 are filled on top of four
/// used ones, nothing more fits.
/// </summary>
public class InventoryTests : GameTest
{
    /// <summary>
    /// Items(i) gives a stored entry with assetId, asset and Quantity; an emptied storage slot
    /// reads assetId -1 and asset null.
    /// </summary>
    static StorageController Store => Game.hud.storage;
    /// <summary>
    /// An empty inventory slot reads id -1 and quantity 0, which the assertions on cleared slots
    /// rely on.
    /// </summary>
    static int Id(int slot) => Inv.InventorySlotItemId(slot);
    static int Qty(int slot) => Inv.InventorySlotItemQty(slot);
    /// <summary>
    /// Equipment slots are looked up by object name, so "Body", "Ring" and "Hat" must match Equip_
    /// objects in the scene; ItemAsset is null when nothing is equipped there.
    /// </summary>
    static ItemAsset Equipped(string slot) => Find<UI_EquipementSlot>("Equip_" + slot).ItemAsset;

    static void Inventory(string method, int arg) => Run($"call Inventory InventoryManager.{method} {arg}");

    /// <summary>
    /// Sets the hover index that the next move, equip or trash call uses as its target; a hover of
    /// -99 is the value the trash calls are given when they are meant to discard.
    /// </summary>
    static void Hover(string field, int index) => Run($"set Inventory InventoryManager.{field} {index}");

    [Fact]
    public void LootStacksThenTakesFirstEmptySlotUntilFull()
    {
        EnterTown();
        // Wood 5 and 3 merge into slot 0 as 8, while each Axe takes a slot of its own, 1 and 2.
        Give("Wood", 5); Give("Wood", 3); Give("Axe", 1); Give("Axe", 1);
        Give("Nothing", 1);                          // no such item: nothing is added
        Give("Wood", 95);                            // 8 + 95 is over the stack size of 99
        Assert.Equal("Looted Wood", Message);
        // Traced: 8 Wood, two single Axes, the 95 Wood in slot 3, and slot 4 still empty with
        // quantity 0.
        Assert.Equal(new[] { 8, 1, 1, 95, 0 }, Enumerable.Range(0, 5).Select(Qty));
        Assert.Equal(Item("Axe").id, Id(2));        // items that do not stack never merge
        Assert.Equal(Item("Wood").id, Id(3));

        for (int i = 4; i < 25; i++)
            Give("Axe", 1);
        // AddToInventory reports false once no slot can take the item.
        Assert.False(Inv.AddToInventory(Item("Apple"), 1));
        // An Apple dropped at the player's position is picked up during the following wait; with
        // no room the pickup shows the full message and the Apple never arrives.
        Game.dropManager.DropItem(Game.player.Position, 0, 0, Item("Apple"), 1);
        Run("wait 1");
        Assert.Equal("Inventory full.", Message);
        Assert.False(Inv.HaveItems(Item("Apple").id, 1));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GemsGoToTheGemCountAndACardUnlocksItsRace()
    {
        EnterTown();
        // Gems raise the count in Game.goods and its label instead of filling a slot.
        Give("Gem", 4);
        Give("ElfCard", 1);
        Assert.Equal(4, Game.goods.Gems);
        Assert.Equal("4", Text("GemCount"));
        Assert.Equal(Item("ElfCard").id, Id(0));    // the gems took no slot
        Assert.Equal(-1, Id(1));
        Assert.Equal("Unlocked Character - Elf Card", Message);
        // Race index 1 is the one the card unlocked, and the hero label joins nickname and race.
        Run("call CharacterCreate CharacterCreateController.SelectRace 1");
        Assert.Equal("Ann - Elf", Text("HeroText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SplitTakesThousandHundredTenAndOneFromTheHighlightedStack()
    {
        EnterTown();
        // With no stack highlighted, a split only shows this prompt.
        Run("call Inventory InventoryManager.SplitStackTen");
        Assert.Equal("Select item to split", Message);

        Give("Coin", 1111);
        // DownSlot with false highlights slot 0 without equipping it; each split moves its amount
        // to the first empty slot: 1111 leaves 111, then 11, then 1.
        Run("call Inventory InventoryManager.DownSlot 0 false",
            "call Inventory InventoryManager.SplitStackThousand",
            "call Inventory InventoryManager.SplitStackHundred",
            "call Inventory InventoryManager.SplitStackTen",
            "call Inventory InventoryManager.SplitStackOne");   // a stack of 1 is not larger than 1
        Assert.Equal(new[] { 1, 1000, 100, 10, 0 }, Enumerable.Range(0, 5).Select(Qty));
        Assert.Equal(Item("Coin").id, Id(3));

        Run("call Inventory InventoryManager.DownSlot 1 false");
        for (int i = 4; i < 25; i++)
            Give("Axe", 1);
        // Slot 1, holding 1000, is highlighted, but with every slot filled the hundred split is
        // refused and all 1000 stay.
        Run("call Inventory InventoryManager.SplitStackHundred");
        Assert.Equal("Inventory full.", Message);
        Assert.Equal(1000, Qty(1));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MoveMergesOrSwapsAndTheHotkeyWeaponFollowsOnlyOntoHotkeys()
    {
        EnterTown();
        Give("Wood", 50);
        // Slot 0 keeps 40 Wood and slot 1 receives the 10 split off.
        Run("call Inventory InventoryManager.DownSlot 0 false", "call Inventory InventoryManager.SplitStackTen");
        Hover("hoveringOverSlotIndex", 2);
        Inventory("MoveItemFrom", 0);               // onto an empty hotkey: swapped
        Assert.Null(Game.player.EquippedWeapon);    // slot 0 was never the equipped one
        Hover("hoveringOverSlotIndex", 1);
        Inventory("MoveItemFrom", 2);               // 40 onto 10: merged
        Assert.Equal((-1, -1, 50), (Id(0), Id(2), Qty(1)));
        // 50 + 60 is over the stack size of 99, so the new 60 goes into the emptied slot 0.
        Give("Wood", 60);
        Inventory("MoveItemFrom", 0);               // 60 onto 50 does not fit: swapped
        Assert.Equal((50, 60), (Qty(0), Qty(1)));
        Inventory("MoveItemFrom", 1);               // onto itself: nothing
        Assert.Equal(60, Qty(1));

        Give("IronSword", 1);
        // DownSlot with true on a weapon equips it.
        Run("call Inventory InventoryManager.DownSlot 2 true");
        Assert.Equal(Item("IronSword"), Game.player.EquippedWeapon);
        Hover("hoveringOverSlotIndex", 4);
        // The equipped sword moved from hotkey 2 to slot 4 stays equipped, and the screen dump
        // still shows it on the body.
        Inventory("MoveItemFrom", 2);
        Assert.Equal(Item("IronSword"), Game.player.EquippedWeapon);
        Assert.Contains("Body/Weapon: <IronSword>", Host.Screen());
        Hover("hoveringOverSlotIndex", 9);
        // Moved on to slot 9, the sword is unequipped, so slot 9 counts as no hotkey here.
        Inventory("MoveItemFrom", 4);
        Assert.Null(Game.player.EquippedWeapon);

        Hover("hoveringOverSlotIndex", 3);
        Inventory("MoveItemFrom", 9);
        Run("call Inventory InventoryManager.DownSlot 3 true");
        // When the equipped slot is the target of a swap rather than the source, the weapon is not
        // followed to slot 0 and is unequipped.
        Inventory("MoveItemFrom", 0);               // wood swapped onto the equipped slot
        Assert.Equal(Item("IronSword").id, Id(0));
        Assert.Null(Game.player.EquippedWeapon);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StorageMergesSwapsAndComesBackAfterRestart()
    {
        EnterTown();
        Give("Wood", 50); Give("Apple", 5);
        Run("call Storage StorageController.Show");
        Hover("hoveringOverStorageSlotIndex", 0);
        Inventory("MoveItemToStorage", 7);          // an empty slot: nothing
        // Slot 0's 50 Wood goes to storage slot 0, and the 40 given next refills slot 0.
        Inventory("MoveItemToStorage", 0);
        Give("Wood", 40);
        Inventory("MoveItemToStorage", 0);          // merged: 90
        Inventory("MoveItemToStorage", 1);          // the apples swap with the wood
        Assert.Equal((Item("Apple").id, 5), (Store.Items(0).assetId, Store.Items(0).Quantity));
        Assert.Equal((Item("Wood").id, 90), (Id(1), Qty(1)));

        Hover("hoveringOverStorageSlotIndex", 2);
        // The argument is the source storage slot; the target is the storage hover, 2.
        Run("call Inventory InventoryManager.MoveItemFromStoreToStore 0");
        Assert.Equal(-1, Store.Items(0).assetId);
        Run("call Inventory InventoryManager.MoveItemFromStoreToStore 2");   // let go on its own slot
        Assert.Equal(5, Store.Items(2).Quantity);
        Hover("hoveringOverSlotIndex", 1);
        // Storage slot 2, the apples, onto inventory slot 1, the wood, swaps them.
        Run("call Inventory InventoryManager.MoveItemToInventory 2");
        Assert.Equal((Item("Wood").id, 90), (Store.Items(2).assetId, Store.Items(2).Quantity));
        Assert.Equal((Item("Apple").id, 5), (Id(1), Qty(1)));

        // No save command runs in this test, yet the storage contents, asset and quantity, come
        // back after Relaunch.
        Relaunch();
        Assert.Equal((Item("Wood"), 90), (Store.Items(2).asset, Store.Items(2).Quantity));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EquipOnlyWhatFitsTheSlotChangesStatsAndIsPutBackAtNextStart()
    {
        EnterTown();
        // Base MaxHP, so the armour bonus can be checked as a difference.
        int hp = Game.player.Stats.MaxHP;
        Give("Apple", 3); Give("LeatherArmor", 1); Give("PowerRing", 1);
        Hover("hoveringOverEquipementSlotIndex", 0);
        Inventory("MoveItemToEquip", 0);            // apples are no body armour
        Assert.Null(Equipped("Body"));
        Assert.Equal(3, Qty(0));
        // Slot 1's armour goes into equipment slot 0, the Body.
        Inventory("MoveItemToEquip", 1);
        Hover("hoveringOverEquipementSlotIndex", 3);
        // Equipment index 3 is the ring slot, taking the ring from slot 2.
        Inventory("MoveItemToEquip", 2);
        Assert.Equal(Item("LeatherArmor"), Equipped("Body"));
        Assert.Equal((-1, -1), (Id(1), Id(2)));
        // LeatherArmor adds 10 to MaxHP, and the ring sets ring1 to its property until it is taken
        // off.
        Assert.Equal(hp + 10, Game.player.Stats.MaxHP);
        Assert.Equal(ItemProperty.CriticalChance, Game.player.Stats.ring1);

        Hover("hoveringOverSlotIndex", 5);
        // Takes the equipment slot index; the inventory target comes from the hover, 5.
        Run("call Inventory InventoryManager.MoveEquipToInventory 3");
        Assert.Equal(Item("PowerRing").id, Id(5));
        Assert.Equal(ItemProperty.none, Game.player.Stats.ring1);

        // Pausing writes the save, so after Relaunch the armour is put back while the removed ring
        // stays off.
        Run("pause on");
        Relaunch();
        EnterTown();
        Assert.Equal(Item("LeatherArmor"), Equipped("Body"));
        Assert.Null(Equipped("Ring"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SellShowsSellPriceTimesQuantityAndPaysInCoins()
    {
        EnterTown();
        Give("IronSword", 1); Give("Apple", 7); Give("LuckyScroll", 2);
        // With the sell screen open, highlighting the sword shows its price for one, 20.
        Run("call SellScreen UI_SellScreen.Show", "call Inventory InventoryManager.DownSlot 0 false");
        Assert.Equal(Definitions.PriceString(20), Text("SellPrice"));
        Inventory("SellItem", 0);                   // let go before reaching the sell area
        Assert.Equal(Item("IronSword").id, Id(0));
        // selling is the flag that lets SellItem go through; it is set again before each sale.
        Run("set Inventory InventoryManager.selling true");
        Inventory("SellItem", 0);
        Run("call Inventory InventoryManager.DownSlot 1 false");
        // Seven apples show 7, the price times the quantity.
        Assert.Equal(Definitions.PriceString(7), Text("SellPrice"));
        Run("set Inventory InventoryManager.selling true");
        Inventory("SellItem", 1);
        Assert.Equal((-1, -1), (Id(0), Id(1)));
        // The 20 and 7 coins end up as one stack of 27 in slot 3.
        Assert.Equal((Game.coinCurrency.id, 27), (Id(3), Qty(3)));

        Run("call Inventory InventoryManager.DownSlot 2 false", "set Inventory InventoryManager.selling true");
        Inventory("SellItem", 2);
        Assert.Equal("Can't sell this.", Message);
        Assert.Equal(2, Qty(2));

        Inv.RemoveItems(Game.coinCurrency.id, 27);  // no coins left to stack on, and no free slot
        // The loop ends at the first false return, when no free slot is left.
        while (Inv.AddToInventory(Item("Axe"), 1, true)) { }
        Run("call Inventory InventoryManager.DownSlot 0 false", "set Inventory InventoryManager.selling true");
        Inventory("SellItem", 0);
        // With nowhere to put the coins, the sale does not happen and the Axe stays.
        Assert.Equal(Item("Axe").id, Id(0));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DropIsRefusedBehindTheAntiTamperFlagsAndKeepsTheItem()
    {
        EnterTown();
        Give("Wood", 4);
        Run("call Inventory InventoryManager.DownSlot 0 true", "call Inventory InventoryManager.DropSlotItem");
        Assert.Equal("Can't drop that.", Message);
        // FreeWilly sets GameController.UFO, and a drop is still refused with the same message.
        Run("call GameController GameController.FreeWilly", "call Inventory InventoryManager.DropSlotItem");
        Assert.True(GameController.UFO);
        Assert.Equal("Can't drop that.", Message);
        Assert.Equal(4, Qty(0));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrashingClearsInventoryEquipmentAndStorageSlots()
    {
        EnterTown();
        Give("Wood", 4); Give("LeatherHat", 1); Give("Stone", 9);
        Hover("hoveringOverEquipementSlotIndex", 1);
        // The hat goes to equipment index 1, and the Stone to storage slot 3.
        Inventory("MoveItemToEquip", 1);
        Hover("hoveringOverStorageSlotIndex", 3);
        Inventory("MoveItemToStorage", 2);
        Inventory("IsTrashingItem", 0);             // not over the bin: kept
        Assert.Equal(4, Qty(0));
        // The screen dump lists shown objects by path with icon and quantity text, so the hotbar
        // still shows the 4 Wood.
        Assert.Contains("Hotbar/Slot_0/Icon: [Wood]\nHud/InGame/Hotbar/Slot_0/Qty: \"4\"", Host.Screen());

        // Set before each trash call because a successful trash resets hoveringOverSlotIndex to
        // -1, as the last assertion shows.
        Hover("hoveringOverSlotIndex", -99);
        Inventory("IsTrashingItem", 0);
        Hover("hoveringOverSlotIndex", -99);
        Inventory("IsTrashingItemFromEquip", 1);
        Hover("hoveringOverSlotIndex", -99);
        Inventory("IsTrashingItemFromStorage", 3);
        Assert.Equal(-1, Id(0));
        Assert.Null(Equipped("Hat"));
        Assert.DoesNotContain("<LeatherHat>", Host.Screen());
        // Once emptied, slot 0 drops out of the screen dump altogether.
        Assert.DoesNotContain("Hotbar/Slot_0", Host.Screen());
        Assert.Null(Store.Items(3).asset);
        Assert.Equal(-1, Inv.hoveringOverSlotIndex);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SaveLoadsByIndexPerPlayerSlotAndDeleteRemovesTheSaves()
    {
        EnterTown();
        Give("Wood", 150); Give("Apple", 5);
        Hover("hoveringOverSlotIndex", 6);
        // The apples move from slot 1 to slot 6, and the armour then fills the freed slot 1.
        Inventory("MoveItemFrom", 1);
        Hover("hoveringOverEquipementSlotIndex", 0);
        Give("IronArmor", 1);
        Inventory("MoveItemToEquip", 1);
        // Pausing writes the save that the later relaunches read.
        Run("pause on");

        Relaunch();
        // Selecting player slot 1 before entering town gives a separate inventory; the next
        // Relaunch without it finds the first slot's items.
        Run("call CharacterCreate CharacterCreateController.SelectSlot 1");
        EnterTown();
        Assert.Equal(-1, Id(0));                    // another player slot, another inventory
        Relaunch();
        EnterTown();
        Assert.Equal((Item("Wood").id, 1), (Id(0), Qty(0)));   // 150 is over the stack size
        Assert.Equal((Item("Apple").id, 5), (Id(6), Qty(6)));
        // Equipment is kept under its own tag per equipment index and player slot.
        string equip = Tag("equipSlot_0_pSlot0");
        Assert.True(ES2.Exists(Inv.SavePath) && ES2.Exists(equip));

        // Delete removes the inventory save, its backup and the equipment entry, and empties slot
        // 6 at once.
        Run("call Inventory InventoryManager.Delete");
        Assert.False(ES2.Exists(Inv.SavePath) || ES2.Exists(Inv.SavePathBackup) || ES2.Exists(equip));
        Assert.Equal(-1, Id(6));
        Relaunch();
        EnterTown();
        Assert.Equal(-1, Id(0));
        Assert.Null(Equipped("Body"));
        Assert.Empty(Engine.Errors);
    }
}
