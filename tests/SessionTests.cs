using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Issue 3: start, character screen, single player, the session and the store links.</summary>
public class SessionTests : GameTest
{
    static string Tag(string tag) => Definitions.m_CharacterSavePath + "&tag=" + tag;

    static void NewHero(string nickname = "Ann")
    {
        Run("call CharacterCreate CharacterCreateController.SetNickname " + nickname,
            "call CharacterCreate CharacterCreateController.Create");
    }

    static int SavedApples()
    {
        if (!ES2.Exists(Tag("inventory_pSlot0")))
            return 0;
        return ES2.LoadList<InventoryItem>(Tag("inventory_pSlot0")).Where(i => i.assetId == Resources.Load<ItemAsset>("Apple").id).Sum(i => i.quantity);
    }

    [Fact]
    public void SecondStartKeepsIdFirstGameAndDeviceId()
    {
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
        Assert.Contains("Hud/Menu/UidText: \"" + uid + "\"", screen);
        Assert.Contains("Hud/Gems/GemCount: \"" + Game.goods.Gems + "\"", screen);
        Assert.Equal("10<sprite=6> 0.99", Game.hud.uiIap.prices[0].text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CharacterScreenRefusesEmptyNameAndLockedRaceAndKeepsTheHero()
    {
        Run("call CharacterCreate CharacterCreateController.Create");
        Assert.Null(Game.hero);
        Assert.Equal("Enter a nickname.", Game.hud.message.text.text);

        Run("call CharacterCreate CharacterCreateController.SelectRace 1");
        Assert.Equal(Definitions.kCharacterLocked, Game.hud.message.text.text);
        NewHero("Bo");
        Assert.Equal(0, Game.hero.race);
        Assert.Equal("Bo", Game.hero.nickname);

        Relaunch();

        Assert.Equal("Bo", Game.hero.nickname);
        Assert.Contains("Hud/CharacterCreate/HeroText: \"Bo - Human\"", Host.Screen());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CharacterCardUnlocksItsRaceForAnotherSlot()
    {
        NewHero();
        Run("call NetworkManager NetworkManager.Singleplayer",
            "call Inventory InventoryManager.AddToInventory ElfCard 1",
            "call Menu MenuController.MainMenu",
            "call GameController GameController.Reset",
            "call CharacterCreate CharacterCreateController.SelectSlot 1");
        Assert.Null(Game.hero);

        Run("call CharacterCreate CharacterCreateController.SelectRace 1");
        NewHero("Eli");
        Run("call NetworkManager NetworkManager.Singleplayer");

        Assert.Equal(1, Game.hero.race);
        Assert.Equal(Game.hud.characterCreate.RaceAssetAtIndex(1).baseHP, Game.player.Stats.MaxHP);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SingleplayerResumesTheSavedZoneWithSavedInventoryAndEquipmentOnce()
    {
        NewHero();
        Run("call NetworkManager NetworkManager.Singleplayer",
            "call Inventory InventoryManager.AddToInventory Apple 3",
            "call Inventory InventoryManager.AddToInventory LeatherArmor 1",
            "set Inventory InventoryManager.hoveringOverEquipementSlotIndex 0",
            "call Inventory InventoryManager.MoveItemToEquip 1",
            "call GameController GameController.SaveNoSync");
        Relaunch();

        Run("call GameController GameController.SaveZone 2",
            "call NetworkManager NetworkManager.Singleplayer");

        Assert.Equal("bossEnd", InAudio.LastPlayed);
        Assert.Equal(2, Game.map.myCurrentZone);
        Assert.Equal(Game.map.ZoneEntryPoint(2), Game.player.transform.position);
        Assert.Contains("Hud/InGame/InventoryPanel/Slot_0/Qty: \"3\"", Host.Screen());
        Assert.Equal(Game.hud.characterCreate.RaceAssetAtIndex(0).baseHP + Resources.Load<ItemAsset>("LeatherArmor").extraHP, Game.player.Stats.MaxHP);

        PlayerController player = Game.player;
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
        Assert.True(Game.player == null);
    }

    [Fact]
    public void EscapeAsksToQuitAndYesSavesAndMarksSync()
    {
        NewHero();
        Run("call NetworkManager NetworkManager.Singleplayer",
            "call Inventory InventoryManager.AddToInventory Apple 3",
            "key Escape");
        Assert.Equal("Quit game?", Game.hud.yesNoPrompt.text.text);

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
        NewHero();
        Run("call NetworkManager NetworkManager.Singleplayer",
            "call GameController GameController.Suicide");
        Assert.False(Game.hud.yesNoPrompt.gameObject.activeSelf);

        Run("call Forest Zone.Init true",
            "call Inventory InventoryManager.AddToInventory Apple 3",
            "call GameController GameController.BackToTown");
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
        NewHero();
        Run("call NetworkManager NetworkManager.Singleplayer",
            "call Forest Zone.Init true",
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
        NewHero();
        Run("call NetworkManager NetworkManager.Singleplayer");
        GameController old = Game;
        AdManager oldAds = AdManager.instance;

        Run("call GameController GameController.Restart", "wait 1");

        Assert.True(old == null && oldAds == null);
        Assert.Same(UnityEngine.Object.FindObjectOfType<GameController>(), Game);
        Assert.Same(UnityEngine.Object.FindObjectOfType<AdManager>(), AdManager.instance);
        Assert.Equal(old.uid, Game.uid);
        Assert.False(Game.Playing);
        Assert.Equal("Ann", Game.hero.nickname);
        Assert.Contains("Hud/Menu/MainPanel", Host.Screen());

        Run("call NetworkManager NetworkManager.Singleplayer");
        Assert.True(Game.Playing);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ZoneSaveIsKeptPerSlotAndDeleted()
    {
        Run("call GameController GameController.SaveZone 1");
        Assert.Equal(1, Game.CheckSavedZone());
        Run("call CharacterCreate CharacterCreateController.SelectSlot 1");
        Assert.Equal(-1, Game.CheckSavedZone());

        Run("call CharacterCreate CharacterCreateController.SelectSlot 0",
            "call GameController GameController.DeleteZoneSave");
        Assert.Equal(-1, Game.CheckSavedZone());
    }

    [Fact]
    public void RateAndUpdateNowOpenThisPlatformsStoreLink()
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Run("call GameController GameController.Rate", "call GameController GameController.UpdateNow");
        }
        finally
        {
            Console.SetOut(console);
        }

        string link = "OpenURL ms-windows-store://pdp/?ProductId=YOUR_PRODUCT_ID" + Environment.NewLine;
        Assert.Equal(link + link, output.ToString());
    }
}
