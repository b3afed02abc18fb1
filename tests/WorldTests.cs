/*
 * Integration tests that drive the running game through command strings passed to Run: "call"
 * names a scene object, a Type.Method and its arguments, and "wait" pauses for a number of
 * seconds. Each test enters town, acts through the helpers, then asserts on zone state, object
 * counts, on-screen text and, at the end, that Engine.Errors is empty. Walk, Swing and Hold wrap
 * key, attack and slot input; Forest chains them to enter zone 0. Several tests mutate shared
 * assets such as minLevelReq or a quest's completion.
 */
using System;
using System.Globalization;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : GameTest
{
    static string Line => Text("Line");
    static float X => Game.player.transform.position.x;
    static T A<T>(string name) where T : Object => Resources.Load<T>(name);
    /// <summary>
    /// FindObjectsOfType skips inactive objects, so a felled resource or a disabled unit no longer
    /// counts.
    /// </summary>
    static int Count<T>() where T : Component => Object.FindObjectsOfType<T>().Length;

    /// <summary>
    /// Sets CanMove true, waits s seconds, then sets it false; InvariantCulture keeps 0.4f as "0.4"
    /// in the wait command on locales that would write "0,4".
    /// </summary>
    static void Walk(string key, float s) => Run($"call {key} DirectionalKeyPad.CanMove true",
        "wait " + s.ToString(CultureInfo.InvariantCulture), $"call {key} DirectionalKeyPad.CanMove false");

    /// <summary>
    /// The 0.1 s press makes one tap; a longer press in other tests keeps attacking for as long as
    /// the button stays down.
    /// </summary>
    static void Swing() => Run("wait 0.6", "call AttackButton ActionButton.Down", "wait 0.1", "call AttackButton ActionButton.Up");

    static void Hold(int slot) => Run($"call Inventory InventoryManager.DownSlot {slot} true", "wait 0.5");

    /// <summary>Opens the forest portal on the panel, walks to it and hits it: the player stands at 102.</summary>
    static void Forest()
    {
        Run("call Teleport UI_Teleport.Activate 0");
        Walk("KeyRight", 2);
        Swing();
    }

    [Fact]
    public void PanelOpensOnePortalThatTakesThePlayerIntoAZoneAndOut()
    {
        EnterTown();
        // Activating index 1 with no coins is expected to fail and leave no teleporter active.
        Run("call Teleport UI_Teleport.Show", "call Teleport UI_Teleport.Activate 1");  // the arena costs 10 coins
        Assert.Contains("0. Forest\n1. Arena - 10 Pixel\n2. Survival", Text("ZoneList"));
        Assert.Equal("Unable to activate zone, check the requirements.", Message);
        // -1 means no teleporter is active.
        Assert.Equal(-1, Game.town.GetActiveTeleporter());

        Forest();
        Assert.Equal(0, Game.map.myCurrentZone);
        Assert.Equal(Game.map.ZoneEntryPoint(0), Game.player.transform.position);
        // The tuple compares both counts in one assertion: 4 resources and 2 units in the forest.
        Assert.Equal((4, 2), (Count<Resource>(), Count<Unit>()));
        var cam = Object.FindObjectOfType<ProCamera2DNumericBoundaries>();
        // The forest's camera bounds sit 100 units right of town's 0 to 39.5.
        Assert.Equal((100f, 139.5f), (cam.LeftBoundary, cam.RightBoundary));
        Assert.True(Game.town.Teleporter(0).Enabled);

        Walk("KeyLeft", 0.4f);
        Swing();                                     // the exit portal
        // Zone -1 is town: the exit portal puts the player back at the town entry and clears the
        // zone's objects.
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.town.entry.position, Game.player.transform.position);
        Assert.Equal((0, 0), (Count<Resource>(), Count<Unit>()));
        Assert.Equal((0f, 39.5f), (cam.LeftBoundary, cam.RightBoundary));
        Run("call Teleport UI_Teleport.Activate 2");
        // Activating portal 2 leaves only teleporter 2 enabled, so the forest portal opened
        // earlier is off again.
        Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => Game.town.Teleporter(i).Enabled));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ArenaPortalClosesAfterUseArenaSpawnsUntilTheBossAndResetStopsBoth()
    {
        EnterTown();
        Give("Coin", 20);
        Run("call Teleport UI_Teleport.Activate 1");
        // 2.7 s of walking reaches the arena portal; the forest portal takes 2 s and the survival
        // one 3.5 s.
        Walk("KeyRight", 2.7f);
        Swing();
        Assert.Equal(1, Game.map.myCurrentZone);
        Assert.False(Game.town.Teleporter(1).Enabled);
        Assert.Equal(2, Count<Unit>());              // one per enemy point, once
        Run("wait 10");
        // Worked range: 2 starting units plus 10 s of spawns at one per 5 s gives 4, at one per 2
        // s gives 7.
        Assert.InRange(Count<Unit>(), 4, 7);         // then one every 2 to 5 s

        Walk("KeyLeft", 0.4f);
        Swing();                                     // back in town: the map reset resets the arena
        // 190 s is past the 178 to 181 s at which the boss warning appears, so no units and no
        // warning show that leaving stopped both the spawner and the boss timer.
        Run("wait 190");
        Assert.Equal(0, Count<Unit>());
        Assert.DoesNotContain("Imminent", Host.Screen());

        Run("call Teleport UI_Teleport.Activate 1");
        Walk("KeyRight", 2.7f);
        Swing();
        Game.player.transform.position += new Vector3(0, 20, 0);   // out of the units' sight
        // The warning is expected between 178 s and 181 s after entering, and the boss within 5 s
        // after that.
        Run("wait 178");
        Assert.DoesNotContain("Imminent", Host.Screen());
        Run("wait 3");
        Assert.Equal("Imminent BOSS!!!", Message);
        Run("wait 5");
        Assert.Contains(Object.FindObjectsOfType<Unit>(), u => u.unitAsset.name == "KingSlime");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NpcOwnedZoneHoldsBackWhileItsQuestIsOpenOrTheBagHoldsTooMuch()
    {
        EnterTown();
        Run("call Teleport UI_Teleport.Activate 2");
        Walk("KeyRight", 3.5f);
        Swing();
        // The first swing at the survival portal leaves the player in town while the wood quest is
        // open.
        Assert.Equal(-1, Game.map.myCurrentZone);

        // Completing the quest on the asset clears the first hold-back; 6 wood then trips the
        // weight check instead.
        A<QuestAsset>("WoodQuest").CompleteQuest();  // 3 apples
        Give("Wood", 6);
        Swing();
        Assert.Equal("You carry too much to go there.", Line);
        Assert.Equal(-1, Game.map.myCurrentZone);

        Run("call Conversation UI_Conversation.Next", "call Inventory InventoryManager.RemoveItems 10 6");
        Swing();
        // After the conversation closes and RemoveItems runs, the same swing enters zone 2, and
        // its clock starts at day 1.
        Assert.Equal(2, Game.map.myCurrentZone);
        Assert.Contains("Clock/DayText: \"Day 1\"", Host.Screen());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HeldSwingOfTheRightToolFellsAResourceThatDropsItsLoot()
    {
        EnterTown();
        Give("Axe", 1);
        Give("Pickaxe", 1);
        Forest();
        Walk("KeyRight", 1.5f);
        // The leftmost resource is taken as the target after the short walk right from 102.
        Resource node = Object.FindObjectsOfType<Resource>().OrderBy(r => r.Position.x).First();
        // Axe was given first and Pickaxe second, so slot 0 holds the axe and slot 1 the pickaxe;
        // Hold(1 - tool) picks the wrong one.
        int tool = node.itemAsset.toolType == ItemType.Axe ? 0 : 1;
        Hold(1 - tool);
        Swing();                                     // the other tool does nothing
        Hold(tool);
        // Raising the level requirement to 2 makes the right tool too weak, so the node keeps full
        // HP.
        node.itemAsset.minLevelReq = 2;
        Swing();
        Assert.Equal("Need a better tool.", Message);
        Assert.Equal(node.itemAsset.maxhp, node.currentHp);

        node.itemAsset.minLevelReq = 1;
        Run("wait 0.6", "call AttackButton ActionButton.Down", "wait 0.2");
        // A 0.2 s hold lands exactly one hit, taking 1 HP.
        Assert.Equal(node.itemAsset.maxhp - 1, node.currentHp);
        Run("wait 2", "call AttackButton ActionButton.Up");
        Assert.False(node.gameObject.activeSelf);
        // With the tools in slots 0 and 1, the first drop lands in slot 2 and must be one of the
        // node's listed drops.
        Assert.Contains(Inv.GetItemAtSlot(2), node.itemAsset.drops.items);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MeleeHitsForWeaponDamagePlusBonusAndTheDeadUnitDropsLoot()
    {
        EnterTown();
        Give("IronSword", 1);
        Forest();
        Hold(0);
        Game.map.CurrentZone.AddEnemy(3, 1, A<UnitAsset>("Goblin"));
        // The leftmost unit is taken as the goblin just added.
        Unit goblin = Object.FindObjectsOfType<Unit>().OrderBy(u => u.Position.x).First();
        Run("call AttackButton ActionButton.Down", "wait 0.1");
        Assert.Contains("DmgText(Clone)/Text: \"9\"", Host.Screen());   // 8 + 2 attack - 1 defense
        Assert.True(goblin.alive);
        Run("wait 3", "call AttackButton ActionButton.Up");
        Assert.False(goblin.alive);
        // The loot may still lie on the ground or may already sit in slot 1, next to the sword in
        // slot 0.
        Assert.True(Count<ItemDrop>() > 0 || Inv.GetItemAtSlot(1) != null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BowSpendsAnArrowOnEachShotAndSaysWhenOut()
    {
        EnterTown();
        Give("Bow", 1);
        Forest();
        Hold(0);
        // With no arrows, the swing only shows a message and spawns no projectile.
        Swing();
        Assert.Equal("Out of Arrow", Message);
        Assert.Equal(0, Count<Ammo>());
        Give("Arrow", 2);
        Swing();
        // The two Has checks pin the arrow count at exactly one after one shot from two.
        Assert.True(Has("Arrow", 1) && !Has("Arrow", 2));
        Assert.Equal(1, Count<Ammo>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MagicStaffSpendsManaOnABoltThatHitsForItsMagicAttack()
    {
        EnterTown();
        Give("MagicStaff", 1);
        Forest();
        Hold(0);
        Game.map.CurrentZone.AddEnemy(5, 1, A<UnitAsset>("Slime"));
        int mp = Game.player.Stats.currentMP;
        Run("call AttackButton ActionButton.Down", "wait 0.1", "call AttackButton ActionButton.Up");
        // The bolt costs between 3 and 5 MP.
        Assert.InRange(Game.player.Stats.currentMP, mp - 5, mp - 3);
        Run("wait 0.5");
        Assert.Contains("DmgText(Clone)/Text: \"10\"", Host.Screen());  // 6 + 4 magic attack
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WalkingOverADropLootsIt()
    {
        EnterTown();
        Game.dropManager.DropItem(new Vector3(5, 1, 0), 0, 0, Item("Stone"), 3);
        Run("wait 1");
        Walk("KeyRight", 0.7f);
        Assert.True(Has("Stone", 3));
        Assert.Equal(0, Count<ItemDrop>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GunTrapIsPlacedAheadShootsEnemiesInRangeAndLoadsAmmoBoxesUnder90()
    {
        EnterTown();
        Give("AmmoBox", 3);
        Give("GunTrap", 2);
        Hold(1);
        Swing();                                     // no traps in town
        Assert.Equal(0, Count<GunTrap>());
        Hold(0);
        Forest();
        Hold(1);
        Swing();
        GunTrap trap = Object.FindObjectOfType<GunTrap>();
        // The trap goes half a unit ahead of the player facing right; facing left it goes half a
        // unit behind.
        Assert.Equal(X + 0.5f, trap.Position.x);
        TextMeshPro shown = trap.GetComponentInChildren<TextMeshPro>();
        // A new trap starts at 30 rounds; swinging with an ammo box adds 10 and uses up one box.
        Assert.Equal("30", shown.text);
        Hold(0);
        Swing();
        Assert.Equal("40", shown.text);
        Assert.True(Has("AmmoBox", 2) && !Has("AmmoBox", 3));
        // At 90 rounds a box swing loads nothing, so the trap shows 90 and the box count stays at
        // 2.
        trap.LoadSaveAmmo(90);
        Swing();
        Assert.Equal("90", shown.text);
        Assert.True(Has("AmmoBox", 2));

        Game.map.CurrentZone.AddEnemy(6, 1, A<UnitAsset>("Slime"));
        Run("wait 1.5");
        // 1.5 s near the slime spends 1 to 3 rounds from 90.
        Assert.InRange(int.Parse(shown.text), 87, 89);

        // Switching CanMove on and straight off turns the player to face left before placing the
        // second trap.
        Run("call KeyLeft DirectionalKeyPad.CanMove true", "call KeyLeft DirectionalKeyPad.CanMove false");
        Hold(1);
        Swing();
        Assert.Contains(Object.FindObjectsOfType<GunTrap>(), t => t.Position.x == X - 0.5f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HealWandCastsAHealOnThePlayerWhileManaLasts()
    {
        EnterTown();
        Forest();
        Give("HealWand", 1);
        Hold(0);
        Game.player.TakeDamage(30);
        Swing();
        Run("wait 0.2");
        // 90 after 30 damage and a +20 heal means the player was at 70 before the heal.
        Assert.Equal(90, Game.player.Stats.currentHP);
        Assert.Contains("DmgText(Clone)/Text: \"+20\"", Host.Screen());

        // With 3 MP the wand casts no heal, so HP stays at 90.
        Game.player.Stats.currentMP = 3;
        Swing();
        Run("wait 0.2");
        Assert.Equal(1, Count<PlayerDetector>());
        Assert.Equal(90, Game.player.Stats.currentHP);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DeathInTheArenaCountsDownThenReturnsToTown()
    {
        EnterTown();
        Give("Coin", 10);
        Run("call Teleport UI_Teleport.Activate 1");
        Walk("KeyRight", 2.7f);
        Swing();
        // Suicide asks for confirmation; Yes kills the player in the arena.
        Run("call GameController GameController.Suicide", "call YesNoPrompt UI_YesNoPrompt.Yes");
        Assert.True(Game.player.dead);
        Assert.Contains("<color=red>10</color> seconds", Host.Screen());
        // 10.5 s outlasts the 10 s countdown, after which the player revives at the town entry
        // with the game-over panel hidden.
        Run("wait 10.5");
        Assert.False(Game.player.dead);
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.town.entry.position, Game.player.transform.position);
        Assert.False(Game.hud.gameover.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void KeypadMovesOnlyAfterCanMoveAndJumpSpinsTheSprite()
    {
        EnterTown();
        Run("call KeyRight DirectionalKeyPad.Down", "wait 0.5");
        // Pressing Down without CanMove leaves the player at the start x of 2.
        Assert.Equal(2f, X);
        Walk("KeyRight", 1);
        Assert.False(Game.player.Left);
        float x = X;
        Assert.True(x > 5);
        Walk("KeyLeft", 0.5f);
        Assert.True(Game.player.Left && X < x);
        Run("call JumpButton ActionButton.Down", "wait 0.2");
        // A jump tilts the Body sprite off zero rotation.
        Assert.NotEqual(0f, Host.Find("Body").transform.localEulerAngles.z);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NpcTalksToAnEmptyHandAndCompletesItsQuestForTheWood()
    {
        EnterTown();
        // 8.1 s of walking reaches the NPC; an empty-handed swing starts its dialogue.
        Walk("KeyRight", 8.1f);
        Swing();
        Assert.Equal("Welcome to town, traveller!", Line);
        // Two Next calls close the dialogue.
        Run("call Conversation UI_Conversation.Next", "call Conversation UI_Conversation.Next");
        Give("Wood", 4);
        Swing();                                     // one short: the quest again
        Assert.Equal("Welcome to town, traveller!", Line);
        Run("call Conversation UI_Conversation.Next", "call Conversation UI_Conversation.Next");
        Give("Wood", 1);
        // Axes are added until AddToInventory returns false, leaving no room for the apple reward.
        while (Inv.AddToInventory(Item("Axe"), 1, true)) { }
        Swing();
        Assert.Equal("Inventory full.", Message);
        // The refused reward leaves all 5 wood in the bag.
        Assert.True(Has("Wood", 5));

        Run("call Inventory InventoryManager.RemoveItems 30 1");
        Swing();
        Assert.Equal("Thank you! Take these apples.", Line);
        Assert.True(Has("Apple", 3) && !Has("Wood", 1));
        // Completing the quest writes a quest_1 entry to the ES2 save.
        Assert.True(ES2.Exists(Tag("quest_1")));
        Run("call Conversation UI_Conversation.Next");
        Swing();
        // Once the quest is done the NPC switches to its idle line.
        Assert.Equal("Nice day, isn't it?", Line);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WallBreaksAfterFivePickaxeHitsCompletesItsQuestAndStaysGone()
    {
        EnterTown();
        Give("Pickaxe", 1);
        Give("Axe", 1);
        // Pickaxe was given first, so slot 1 holds the axe, which the wall refuses.
        Hold(1);
        Walk("KeyRight", 8.85f);
        Swing();
        Assert.Equal("Need a better tool.", Message);
        Hold(0);
        for (int i = 0; i < 5; i++)
            Swing();
        Run("wait 1");
        Assert.False(Host.Find("Wall").activeSelf);
        Assert.True(Has("CombineBook", 1));
        // The wall stays hidden after a relaunch, so its broken state outlives the session.
        Relaunch();
        Assert.False(Host.Find("Wall").activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TutorialIntroductionShowsOnce()
    {
        EnterTown();
        Run("call TutorialController TutorialController.Introduction");
        Assert.Equal("Welcome to town, traveller!", Line);
        Run("call Conversation UI_Conversation.Next", "call Conversation UI_Conversation.Next");
        // After a relaunch the introduction does not open the conversation again, so its shown
        // state is kept across sessions.
        Relaunch();
        Run("call TutorialController TutorialController.Introduction");
        Assert.False(Host.Find("Conversation").activeSelf);
    }

    [Fact]
    public void DaysCountOnTheClockTintTheSkyAndSwitchTownMusic()
    {
        EnterTown();
        SpriteRenderer sky = Find<SpriteRenderer>("Sky");
        bool december = DateTime.Now.Month == 12;        // December plays the Christmas music day and night
        InMusicGroup night = Find<InMusicGroup>(december ? "XmasMusic" : "NightMusic");
        // Worked timeline: 121 s gives sunset, 145 s dusk, 169 s night, and by 241 s the clock
        // reads day 2 with the sky's blue back at 1.
        Run("wait 121");
        Assert.Equal(0.63f, sky.color.b, 3);         // sunset
        Run("wait 24");
        Assert.Equal(0.96f, sky.color.b, 3);         // dusk
        // At dusk the night group plays only when it is the December music.
        Assert.Equal(december, night.playing);
        Run("wait 24");
        Assert.Equal(0.25f, sky.color.b, 3);         // night
        Assert.True(night.playing);
        Run("wait 72");
        Assert.Equal("Day 2", Text("DayText"));
        Assert.Equal(1f, sky.color.b, 3);
        // Reset puts the day counter back to 1.
        Run("call GameController GameController.Reset");
        Assert.Equal(1, Game.time.day);
        Assert.Empty(Engine.Errors);
    }
}
