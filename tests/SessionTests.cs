/*
 * Covers account start-up, character creation, single-player entry, quitting, zone returns, reset,
 * restart, per-slot zone saves and store links, checking each through state fields, ES2 saves and
 * the text dump from Host.Screen. Relaunch sits between steps to show which values are written
 * once and which are restored. Commands run in the order given, so setup such as Give or SaveZone
 * precedes the call that reads it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SessionTests : GameTest
{
    /// <summary>
    /// Sums every Apple stack in slot 0's saved inventory, so apples split across stacks still add
    /// up; a missing key counts as 0.
    /// </summary>
    static int SavedApples()
    {
        if (!ES2.Exists(Tag("inventory_pSlot0")))
            return 0;
        return ES2.LoadList<InventoryItem>(Tag("inventory_pSlot0")).Where(i => i.assetId == Item("Apple").id).Sum(i => i.quantity);
    }

    [Fact]
    public void SecondStartKeepsIdFirstGameAndDeviceId()
    {
        // The uid starts with C followed by the last two digits of the current year.
        Assert.True(GameController.newAcc);
        Assert.StartsWith("C" + (DateTime.Now.Year - 2000), Game.uid);
        string uid = Game.uid;
        int first = ES2.Load<int>(Tag("firstgame"));
        // A save brought from another device: the device id is written once only.
        ES2.Save("other-device", Tag("did"));

        Relaunch();

        Assert.False(GameController.newAcc);
        Assert.Equal(uid, Game.uid);
        Assert.Equal(first, ES2.Load<int>(Tag("firstgame")));
        Assert.Equal("other-device", ES2.Load<string>(Tag("did")));
        // No signature and a foreign bundle id here: both markers are set, as the checks decide.
        Assert.True(GameController.UFO && ES2.Exists(Tag("ufo")));
        Assert.True(GameController.fingHacker && ES2.Exists(Tag("confirmhack")));
        string screen = Host.Screen();
        // The HUD dump shows the same uid and the current gem count.
        Assert.Contains("Hud/Menu/UidText: \"" + uid + "\"", screen);
        Assert.Contains("Hud/Gems/GemCount: \"" + Game.goods.Gems + "\"", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CharacterScreenRefusesEmptyNameAndLockedRaceAndKeepsTheHero()
    {
        // Create with no nickname refuses with a message and leaves the hero null.
        Run("call CharacterCreate CharacterCreateController.Create");
        Assert.Null(Game.hero);
        Assert.Equal("Enter a nickname.", Message);

        // Race 1 is locked, so the hero made by NewHero stays race 0, which appears after relaunch
        // as Human.
        Run("call CharacterCreate CharacterCreateController.SelectRace 1");
        Assert.Equal(Definitions.kCharacterLocked, Message);
        NewHero("Bo");
        Assert.Equal(0, Game.hero.race);
        Assert.Equal("Bo", Game.hero.nickname);

        Relaunch();

        Assert.Equal("Bo", Game.hero.nickname);
        Assert.Contains("Hud/CharacterCreate/HeroText: \"Bo - Human\"", Host.Screen());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SingleplayerResumesTheSavedZoneWithSavedInventoryAndEquipmentOnce()
    {
        EnterTown();
        Give("Apple", 3);
        Give("LeatherArmor", 1);
        // Apples are given first and take index 0, so the armor is moved from index 1 into
        // equipment slot 0, which the hover field chooses.
        Run("set Inventory InventoryManager.hoveringOverEquipementSlotIndex 0",
            "call Inventory InventoryManager.MoveItemToEquip 1",
            "call GameController GameController.SaveNoSync");
        Relaunch();

        // The zone is saved after the relaunch, so Singleplayer resumes zone 2 at its entry point.
        Run("call GameController GameController.SaveZone 2",
            "call NetworkManager NetworkManager.Singleplayer");

        Assert.Equal("bossEnd", InAudio.LastPlayed);
        Assert.Equal(2, Game.map.myCurrentZone);
        Assert.Equal(Game.map.ZoneEntryPoint(2), Game.player.transform.position);
        Assert.Contains("Hud/InGame/InventoryPanel/Slot_0/Qty: \"3\"", Host.Screen());
        // Max HP equals the race's base plus the armor's extra, which proves the equipment was
        // restored.
        Assert.Equal(Game.hud.characterCreate.RaceAssetAtIndex(0).baseHP + Item("LeatherArmor").extraHP, Game.player.Stats.MaxHP);

        PlayerController player = Game.player;
        // A second Singleplayer keeps the same player and spawns no copy.
        Run("call NetworkManager NetworkManager.Singleplayer");
        Assert.Same(player, Game.player);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerController>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SingleplayerWithoutHeroStopsBeforeTheCharacterIsInited()
    {
        Run("call NetworkManager NetworkManager.Singleplayer");

        Assert.False(Game.charInited);
        // This uses == null rather than Assert.Null, since Unity's equality also reports destroyed
        // objects as null.
        Assert.True(Game.player == null);
        Assert.Equal("hero null", Assert.Single(Engine.Errors).Message);
    }

    [Fact]
    public void EscapeAsksToQuitAndYesSavesAndMarksSync()
    {
        EnterTown();
        Give("Apple", 3);
        Run("key Escape");
        Assert.Equal("Quit game?", Game.hud.yesNoPrompt.text.text);

        // No closes the prompt without syncing or quitting; Yes saves the three apples, marks
        // NeedSync and requests quit.
        Run("call YesNoPrompt UI_YesNoPrompt.No");
        Assert.False(Game.hud.yesNoPrompt.gameObject.activeSelf);
        Assert.False(Game.NeedSync);
        Assert.False(Application.quitRequested);

        Run("key Escape", "call YesNoPrompt UI_YesNoPrompt.Yes");
        Assert.Equal(3, SavedApples());
        Assert.True(Game.NeedSync);
        Assert.True(Application.quitRequested);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SuicideAsksOnlyInAZoneAndBackToTownSaves()
    {
        EnterTown();
        // In town, Suicide shows no prompt at all.
        Run("call GameController GameController.Suicide");
        Assert.False(Game.hud.yesNoPrompt.gameObject.activeSelf);

        Run("call Forest Zone.Init true");
        Give("Apple", 3);
        // BackToTown saves and puts the player at the town entry with the zone set to -1.
        Run("call GameController GameController.BackToTown");
        Assert.Equal(3, SavedApples());
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.town.entry.position, Game.player.transform.position);

        Run("call Forest Zone.Init true", "call GameController GameController.Suicide");
        Assert.Equal("Suicide?", Game.hud.yesNoPrompt.text.text);
        Run("call YesNoPrompt UI_YesNoPrompt.Yes");
        Assert.True(Game.player.dead);
        // Alone offline in a zone that does not send to town: the game is over.
        Assert.True(Game.hud.gameover.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ResetReturnsToTheMenuAndANewGameStarts()
    {
        EnterTown();
        // MainMenu followed by Reset from inside a zone drops the player and the zone; a new
        // Singleplayer then starts in town, not in the zone that was left.
        Run("call Forest Zone.Init true",
            "call Menu MenuController.MainMenu",
            "call GameController GameController.Reset");

        Assert.False(Game.Playing);
        Assert.True(Game.player == null);
        Assert.Equal(-1, Game.map.myCurrentZone);
        string screen = Host.Screen();
        Assert.Contains("Hud/Menu/MainPanel", screen);
        Assert.DoesNotContain("Hud/InGame/Status/HP", screen);

        Run("call NetworkManager NetworkManager.Singleplayer");
        Assert.True(Game.Playing);
        Assert.Equal(Game.town.entry.position, Game.player.transform.position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RestartReloadsTheSceneAndItsSingletons()
    {
        EnterTown();
        GameController old = Game;
        AdManager oldAds = AdManager.instance;

        Run("call GameController GameController.Restart", "wait 1");

        // Once the reload has destroyed them, the old references compare equal to null through
        // Unity's equality; the one-second wait gives the scene time to reload.
        Assert.True(old == null && oldAds == null);
        Assert.Same(UnityEngine.Object.FindObjectOfType<GameController>(), Game);
        Assert.Same(UnityEngine.Object.FindObjectOfType<AdManager>(), AdManager.instance);
        Assert.False(Game.Playing);
        Assert.Contains("Hud/Menu/MainPanel", Host.Screen());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ZoneSaveIsKeptPerSlotAndDeleted()
    {
        Run("call GameController GameController.SaveZone 1");
        Assert.Equal(1, Game.CheckSavedZone());
        // The zone save is kept per slot: slot 1 has none, and after returning to slot 0 the
        // delete clears that slot's save.
        Run("call CharacterCreate CharacterCreateController.SelectSlot 1");
        Assert.Equal(-1, Game.CheckSavedZone());

        Run("call CharacterCreate CharacterCreateController.SelectSlot 0",
            "call GameController GameController.DeleteZoneSave");
        Assert.Equal(-1, Game.CheckSavedZone());
    }

    [Fact]
    public void RateAndUpdateNowOpenThisPlatformsStoreLink()
    {
        // Rate and UpdateNow each print the same link line.
        string link = "OpenURL ms-windows-store://pdp/?ProductId=YOUR_PRODUCT_ID" + Environment.NewLine;
        Assert.Equal(link + link, Printed("call GameController GameController.Rate", "call GameController GameController.UpdateNow"));
    }
}
