/*
 * Checks the game's crafting list, workbench, item combining, furnace, egg hatcher, planting plot
 * and the RDS loot tables by driving them through Run scripts of "call" and "wait" steps and then
 * reading back UI text, sprites, saved counters and inventory counts. Most tests stock the
 * inventory with Give, run the machine and assert on the message shown and on Count, which sums an
 * item over the 25 inventory slots. The helpers find list rows as direct children of a named
 * object and read the UI_CraftSlot on each one. Random.InitState seeds make the combine outcomes
 * and loot draws repeatable.
 */
using System.Linq;
using rds;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

public class CraftingTests : GameTest
{
    /// <summary>
    /// Adds one Axe at a time until AddToInventory reports false, so the next Craft or collect
    /// meets an inventory with no room.
    /// </summary>
    static void Fill() { while (Inv.AddToInventory(Item("Axe"), 1, true)) { } }
    /// <summary>
    /// Adds up the quantities of every slot from 0 to 24 that holds the item, so a split stack
    /// counts in full: 5 Wood in one slot and 2 in another give 7.
    /// </summary>
    static int Count(string name) => Enumerable.Range(0, 25).Where(i => Inv.InventorySlotItemId(i) == Item(name).id).Sum(Inv.InventorySlotItemQty);
    /// <summary>
    /// GetComponentsInChildren returns the object itself, every descendant and, with true, inactive
    /// ones as well, so the parent filter keeps just the direct children, hidden rows included.
    /// </summary>
    static Transform[] Children(string name) { Transform t = Host.Find(name).transform; return t.GetComponentsInChildren<Transform>(true).Where(c => c.parent == t).ToArray(); }
    /// <summary>
    /// Skips inactive rows, so the string lists only the recipes the open tab shows, in the order
    /// the children come back.
    /// </summary>
    static string Rows(string list) => string.Join(" ", Children(list).Where(c => c.gameObject.activeSelf).Select(c => c.GetComponent<UI_CraftSlot>().Item.name));
    /// <summary>
    /// Searches hidden rows too, and First throws when no row holds the item, which fails the test.
    /// </summary>
    static UI_CraftSlot Row(string list, string item) => Children(list).Select(c => c.GetComponent<UI_CraftSlot>()).First(s => s.Item.name == item);
    /// <summary>
    /// The machine's second child; the tests read its first child's sprite as the finished product.
    /// </summary>
    static GameObject Bubble(string machine) => Host.Find(machine).transform.GetChild(1).gameObject;
    /// <summary>
    /// Null when the renderer has no sprite.
    /// </summary>
    static string Shown(Transform t) => t.GetComponent<SpriteRenderer>().sprite?.name;

    [Fact]
    public void CraftingTabShowsOnlyItsRowsAndColoursItsBox()
    {
        // ShowOthers should show six recipe rows and colour the fifth box green while the other
        // four stay white.
        Run("call Crafting CraftingManager.Show", "call Crafting CraftingManager.ShowOthers");
        Assert.True(Host.Find("CraftingPanel").activeSelf);
        Assert.Equal("PowerRing Axe Pickaxe Arrow GunTrap AmmoBox", Rows("CraftingList"));
        Image[] boxes = Find<CraftingManager>("Crafting").boxButtons;
        Assert.All(Enumerable.Range(0, 5), i => Assert.Equal(i == 4 ? Color.green : Color.white, boxes[i].color));
    }

    [Fact]
    public void CraftingRowClickShowsRecipeAndCraftChecksSpaceAndMaterials()
    {
        EnterTown();
        Run("call Crafting CraftingManager.Show", "call Crafting CraftingManager.ShowShields");
        Row("CraftingList", "WoodShield").Click();
        UI_ItemInfo info = Find<UI_ItemInfo>("CraftingInfo");
        Assert.Equal("Wooden Shield", info.title.text);
        // The HUD's shared info panel is expected to show the same title as the crafting panel's
        // own.
        Assert.Equal("Wooden Shield", Game.hud.itemInfo.title.text);
        Assert.Equal("x6", info.ingredientQty[0].text);
        Assert.True(Row("CraftingList", "WoodShield").highlight.activeSelf);

        // The recipe needs 6 Wood: with 5 the craft fails and takes nothing; adding 2 makes 7, and
        // crafting leaves 1.
        Give("Wood", 5);
        Run("call Crafting CraftingManager.Craft");
        Assert.Equal("Insufficient crafting materials.", Message);
        Assert.Equal(5, Count("Wood"));
        Give("Wood", 2);
        Run("call Crafting CraftingManager.Craft");
        Assert.Equal(1, Count("WoodShield"));
        Assert.Equal(1, Count("Wood"));
        Fill();
        Run("call Crafting CraftingManager.Craft");
        Assert.Equal("Inventory full.", Message);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WorkbenchReusesRowsDisablesSpareOnesAndCrafts()
    {
        EnterTown();
        // Showing one recipe set and then another should reuse the same row objects: all 12 stay
        // as children, the first is the same instance, and only the 3 workbench rows are active.
        Run("call Workbench WorkBenchCraftingManager.Show CraftingRecipes");
        Transform first = Children("WorkbenchList")[0];
        Run("call Workbench WorkBenchCraftingManager.Show WorkbenchRecipes");
        Assert.Equal(12, Children("WorkbenchList").Length);
        Assert.Same(first, Children("WorkbenchList")[0]);
        Assert.Equal("Arrow AmmoBox GunTrap", Rows("WorkbenchList"));

        Row("WorkbenchList", "GunTrap").Click();
        Assert.Equal("Gun Trap", Find<UI_ItemInfo>("WorkbenchInfo").title.text);
        // The Gun Trap needs 5 SurvivalCoin and 5 Wood: 4 Wood fails and keeps the coins, while
        // the fifth Wood lets the craft take all ten.
        Give("SurvivalCoin", 5);
        Give("Wood", 4);
        Run("call Workbench WorkBenchCraftingManager.Craft");
        Assert.Equal("Insufficient crafting materials.", Message);
        Assert.Equal(5, Count("SurvivalCoin"));
        Give("Wood", 1);
        Run("call Workbench WorkBenchCraftingManager.Craft");
        Assert.Equal(1, Count("GunTrap"));
        Assert.Equal(0, Count("SurvivalCoin") + Count("Wood"));
        Fill();
        Run("call Workbench WorkBenchCraftingManager.Craft");
        Assert.Equal("Inventory full.", Message);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CombineSlotsHoldAnAssetOnceAndSlot4OnlyScrolls()
    {
        CombineController c = Game.hud.combine;
        // Index 0 maps to slot1 and index 2 to slotS; placing IronIngot at index 2 clears it from
        // slot1, so an item sits in one slot at a time.
        Run("call Combine CombineController.Show", "call Combine CombineController.AddToCombine 0 IronIngot",
            "call Combine CombineController.AddToCombine 2 IronIngot", "call Combine CombineController.AddToCombine 4 LuckyScroll");
        Assert.False(c.slot1.icon.enabled);
        Assert.Equal("IronIngot", c.slotS.icon.sprite.name);
        Assert.Equal("LuckyScroll", c.scrollSlot.icon.sprite.name);
        // Index 4 takes only a scroll: placing WoodSword there clears it.
        Run("call Combine CombineController.AddToCombine 4 WoodSword");
        Assert.False(c.scrollSlot.icon.enabled);
    }

    [Fact]
    public void CombineFindsRecipesInEitherOrderWithItem3AndShowsBonuses()
    {
        CombineController c = Game.hud.combine;
        string[] pairs = { "0 WoodSword", "1 IronIngot", "0 IronIngot", "1 WoodSword" };
        // Steps by two through the pairs, so one round places WoodSword before IronIngot and the
        // next places them the other way round; both must find the same recipe.
        for (int i = 0; i < 4; i += 2)
        {
            Run("call Combine CombineController.Show", "call Combine CombineController.AddToCombine " + pairs[i], "call Combine CombineController.AddToCombine " + pairs[i + 1]);
            Assert.Equal("Iron Sword", c.title.text);
            Assert.Equal("Success: 100%", c.success.text);
        }
        // Replacing the second item with LeatherArmor leaves a pair with no recipe.
        Run("call Combine CombineController.AddToCombine 1 LeatherArmor");
        Assert.Equal("Unknown", c.title.text);
        Assert.Equal("???", c.success.text);
        // SlimeGel as the third item turns the pair into the Iron Armor recipe at 50%, the scroll
        // adds +35, and UsingBook raises the bonus to +85, 50 more.
        Run("call Combine CombineController.AddToCombine 2 SlimeGel", "call Combine CombineController.AddToCombine 4 LuckyScroll");
        Assert.Equal("Success: 50% <color=green>(+35)</color>", c.success.text);
        Run("call Combine CombineController.UsingBook");
        Assert.Equal("Success: 50% <color=green>(+85)</color>", c.success.text);
        Assert.Equal("Iron Armor", c.title.text);

        // The recipe list should leave one active Tier2 row and hide the combine container.
        Run("call Combine CombineController.ShowRecipeList Tier2");
        Assert.Equal(1, Children("CombineRows").Count(r => r.gameObject.activeSelf));
        Assert.False(c.mainContainer.activeSelf);
    }

    [Fact]
    public void CombineReportsMissingItemsAndTakesNothing()
    {
        EnterTown();
        // Only IronIngot is in stock, so Combine reports the first missing item; after WoodSword
        // is given, the newly added SlimeGel is the one reported, and the 2 items already held
        // stay untouched with no Ash made.
        Give("IronIngot", 1);
        Run("call Combine CombineController.Show", "call Combine CombineController.AddToCombine 0 WoodSword",
            "call Combine CombineController.AddToCombine 1 IronIngot", "call Combine CombineController.Combine", "wait 1");
        Assert.Equal("Missing item - Wooden Sword", Message);
        Give("WoodSword", 1);
        Run("call Combine CombineController.AddToCombine 2 SlimeGel", "call Combine CombineController.Combine", "wait 1");
        Assert.Equal("Missing item - Slime Gel", Message);
        Assert.Equal(2, Count("IronIngot") + Count("WoodSword"));
        Assert.Equal(0, Count("Ash"));
    }

    [Fact]
    public void CombineSuccessTakesItemsAndScrollAndGivesProduct()
    {
        EnterTown();
        // The failure test below combines the same pair at 100% without this call and fails.
        Run("call GameController GameController.FreeWilly");
        Give("WoodSword", 1);
        Give("IronIngot", 2);
        Give("LuckyScroll", 1);
        Run("call Combine CombineController.Show", "call Combine CombineController.AddToCombine 0 WoodSword", "call Combine CombineController.AddToCombine 1 IronIngot",
            "call Combine CombineController.AddToCombine 4 LuckyScroll", "call Combine CombineController.Combine", "wait 1");
        Assert.Equal(1, Count("IronSword"));
        Assert.Equal(1, Count("IronIngot"));
        Assert.Equal(0, Count("WoodSword") + Count("LuckyScroll"));

        Give("ErbiumIngot", 1);                      // the Tier2 ring: both ingredients stand in slots
        // The seed fixes the outcome of this combine; the test expects both ingots to be used up
        // and 2 PowerRing held afterwards.
        Random.InitState(1);
        Run("call Combine CombineController.AddToCombine 0 IronIngot", "call Combine CombineController.AddToCombine 1 ErbiumIngot",
            "call Combine CombineController.Combine", "wait 1");
        Assert.Equal(2, Count("PowerRing"));
        Assert.Equal(0, Count("IronIngot") + Count("ErbiumIngot"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CombineFailureUnderHackerFlagAndUnknownPairGiveFailAsset()
    {
        EnterTown();
        Give("WoodSword", 1);
        Give("IronIngot", 2);
        Run("call Combine CombineController.Show", "call Combine CombineController.AddToCombine 0 WoodSword", "call Combine CombineController.AddToCombine 1 IronIngot");
        // Without GameController.FreeWilly, this 100% pair with seed 1 gives "Combine failed.":
        // both inputs are lost and one Ash is given.
        Random.InitState(1);
        Run("call Combine CombineController.Combine", "wait 1");
        Assert.Equal("Combine failed.", Message);
        Assert.Equal(0, Count("IronSword") + Count("WoodSword"));
        Assert.Equal(1, Count("Ash"));

        Give("Stone", 1);
        Give("SlimeGel", 1);                         // a third item, in no recipe with these two
        Run("call Combine CombineController.AddToCombine 0 Stone", "call Combine CombineController.AddToCombine 1 IronIngot",
            "call Combine CombineController.AddToCombine 2 SlimeGel", "call Combine CombineController.Combine", "wait 1");
        // A set with no recipe also uses up all three items and yields one more Ash, making 2.
        Assert.Equal(2, Count("Ash"));
        Assert.Equal(0, Count("Stone") + Count("IronIngot") + Count("SlimeGel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FurnaceSwungAtWithHeldItemBakesAndHandsOverProduct()
    {
        EnterTown();
        Give("IronIngot", 1);
        Give("IronOre", 1);
        // Selects slot 0, walks right for 4.5 s to the furnace and swings; with 1 IronOre and no
        // Wood the swing fails and the ore stays.
        Run("call Inventory InventoryManager.DownSlot 0 true", "call KeyRight DirectionalKeyPad.CanMove true", "call KeyRight DirectionalKeyPad.Down",
            "wait 4.5", "call KeyRight DirectionalKeyPad.Up", "call AttackButton ActionButton.Down", "wait 0.3", "call AttackButton ActionButton.Up");
        Assert.Equal("Insufficient crafting materials.", Message);
        Assert.Equal(1, Count("IronOre"));

        Give("IronOre", 1);
        Give("Wood", 1);
        // With 2 IronOre and 1 Wood, all three are taken; the product bubble is still hidden after
        // 29 s and appears after one more second.
        Run("call AttackButton ActionButton.Down", "wait 0.3", "call AttackButton ActionButton.Up", "wait 29");
        Assert.Equal(0, Count("IronOre") + Count("Wood"));
        Assert.False(Bubble("Furnace").activeSelf);
        Run("wait 1");
        Assert.Equal("IronIngot", Shown(Bubble("Furnace").transform.GetChild(0)));
        // Collecting adds the baked ingot to the one given earlier, making 2, hides the bubble and
        // saves a counter of 1 under the IronIngot tag.
        Run("call Furnace Furnace.Interact Wood");
        Assert.Equal(2, Count("IronIngot"));
        Assert.False(Bubble("Furnace").activeSelf);
        Assert.Equal(1, ES2.Load<int>(Tag("IronIngot")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FurnaceCountsFireAndErbiumSmelts()
    {
        EnterTown();
        Give("Wood", 2);
        Give("IronIngot", 2);
        Give("SlimeGel", 1);
        // The second Fire interaction collects the fire baked during the 11 s wait; the fire and
        // erbium smelt counters are both saved as 1.
        Run("call Furnace Furnace.Interact Fire", "wait 11", "call Furnace Furnace.Interact Fire", "call Furnace Furnace.Interact ErbiumIngot");
        Assert.Equal(1, Count("Fire"));
        Assert.Equal(1, ES2.Load<int>(Tag("firesmelt")));
        Assert.Equal(1, ES2.Load<int>(Tag("erbiumsmelt")));
    }

    [Fact]
    public void FurnaceKeepsProductWhenFullAndResumesAfterRestart()
    {
        EnterTown();
        Give("Wood", 2);
        Run("call Furnace Furnace.Interact Fire", "wait 11");
        Fill();
        // With no room, the fire stays in the furnace and its bubble stays up.
        Run("call Furnace Furnace.Interact Fire");
        Assert.Equal("Inventory full.", Message);
        Assert.True(Bubble("Furnace").activeSelf);

        // Offline (ServerCheck.UPDATED false) CheckProduction bakes a saved product 600 s anew.
        Relaunch();
        // The 4 s at scale 1 leave 596 s of the 600 s bake; at timeScale 10 that takes 59.6 s, so
        // the bubble is still hidden after 59 s and shown after 60 s.
        Run("wait 4");
        Assert.Equal("Furnace_On", Shown(Host.Find("Furnace").transform.GetChild(0)));
        Assert.False(Bubble("Furnace").activeSelf);
        Time.timeScale = 10;
        Run("wait 59");
        Assert.False(Bubble("Furnace").activeSelf);
        Run("wait 1");
        Assert.Equal("Fire", Shown(Bubble("Furnace").transform.GetChild(0)));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EggHatcherNeedsAnEggAndHatchesFromItsList()
    {
        EnterTown();
        Run("call EggHatcher EggHatcher.Interact Wood");
        Assert.Equal("You need Monster Egg", Message);
        // Clearing the message first shows that the null item sets it again, rather than leaving
        // the old text.
        Game.hud.message.text.text = "";
        Find<EggHatcher>("EggHatcher").Interact(null);
        Assert.Equal("You need Monster Egg", Message);

        Give("MonsterEgg", 1);
        // The egg is taken at once; the bubble is still hidden after 59 s and is up after 2 more,
        // when collecting gives the SlimePet.
        Run("call EggHatcher EggHatcher.Interact MonsterEgg", "wait 59");
        Assert.Equal(0, Count("MonsterEgg"));
        Assert.False(Bubble("EggHatcher").activeSelf);
        Run("wait 2", "call EggHatcher EggHatcher.Interact Wood");
        Assert.Equal(1, Count("SlimePet"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PlantingGrowsInStagesResumesAfterRestartAndIsCollected()
    {
        EnterTown();
        Run("call Planting Planting.Interact Wood");
        Assert.Equal("You need Seed", Message);
        Give("CarrotSeed", 1);
        Run("call Planting Planting.Interact CarrotSeed");
        Assert.Equal("CarrotStage1", Shown(Host.Find("Plant").transform));
        // After 21 s the crop has reached stage 2.
        Run("wait 21");
        Assert.Equal("CarrotStage2", Shown(Host.Find("Plant").transform));

        // Offline CheckProduction restarts the saved crop at stage 0 with the full duration.
        Relaunch();
        Run("wait 4");
        Assert.Equal("CarrotStage1", Shown(Host.Find("Plant").transform));
        // From the restart, 60 s bring the crop to its last stage with a Carrot bubble, and
        // collecting brings the Carrot count to 2.
        Run("wait 60");
        Assert.Equal("CarrotStage3", Shown(Host.Find("Plant").transform));
        Assert.Equal("Carrot", Shown(Bubble("Planting").transform.GetChild(0)));
        Run("call Planting Planting.Interact Wood");
        Assert.Equal(2, Count("Carrot"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LootTableWeighsEntriesKeepsUniqueOnceAndNullGivesNothing()
    {
        Random.InitState(7);
        RDSItem a = new RDSItem("a"), b = new RDSItem("b"), u = new RDSItem("u");
        // Weights 3, 1 and 4 add up to 8, so 8000 draws should give about 3000 a and 1000 b; the
        // 4000 null draws add nothing to the result.
        var t = new RDSTable { rdsCount = 8000 };
        t.AddEntry(a, 3, false);
        t.AddEntry(b, 1, false);
        t.AddEntry(new RDSNullValue(4), 4, false);
        var r = t.rdsResult.ToList();
        Assert.InRange(r.Count(o => o == a), 2700, 3300);
        Assert.InRange(r.Count(o => o == b), 800, 1200);
        Assert.DoesNotContain(r, o => o is RDSNullValue);

        // u outweighs b 100 to 1, but as a unique entry it appears once; b fills the other 4 of
        // the 5 draws.
        var unique = new RDSTable { rdsCount = 5 };
        unique.AddEntry(u, 100, true);
        unique.AddEntry(b, 1, false);
        r = unique.rdsResult.ToList();
        Assert.Equal(1, r.Count(o => o == u));
        Assert.Equal(5, r.Count);
    }

    [Fact]
    public void DynamicItemOddsRiseUntilAHitThenReset()
    {
        Random.InitState(3);
        var d = new DRDSItem("d", 2);
        var t = new RDSTable();
        t.AddEntry(d, 0.01, false);
        t.AddEntry(new RDSNullValue(1), 1, false);
        double odds = 0.01;
        // Each read of rdsResult draws anew; every miss doubles the odds (0.01, 0.02, 0.04, ...)
        // until d is drawn, and after that hit they go back to 0.01.
        while (!t.rdsResult.Contains(d))
            Assert.Equal(odds *= 2, d.rdsProbability, 9);
        // Proves at least one miss happened, so the reset is really tested.
        Assert.True(odds > 0.01);
        Assert.Equal(0.01, d.rdsProbability, 9);
    }
}
