/*
 * Drives the game's gem ledger, flag markers, ads, purchases, screenshot, server check, promo,
 * language, sound and analytics through Run commands and direct calls, then reads the results back
 * from the HUD, ES2 saves, PlayerPrefs and the analytics log. Tests that need server time start a
 * separate dotnet backend on a port picked just before relaunch, and Dispose kills that process
 * before the base teardown. Web results are awaited through Until, which advances frames while
 * real time passes. Relaunch sits between steps to show what survives a restart.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;
using static MyAnalytics;

public class ServicesTests : GameTest
{
    /// <summary>
    /// Prefixes for Run commands: the method name and its arguments are appended to them, except
    /// Lang, which already names SwitchLanguage and is run bare.
    /// </summary>
    const string Ads = "call AdPromoController AdPromoController.", Sound = "call SoundController SoundController.", Lang = "call LanguageController LanguageController.SwitchLanguage";
    const string Goods = "call GoodsController GoodsController.";
    Process backend;
    int port;

    /// <summary>
    /// Gems is the HUD text, not the stored count, so the tests compare it with the ES2 value to
    /// check both.
    /// </summary>
    static string Gems => Game.hud.uiGems.inGameGemCount.text;
    static string Label(string name) => Host.Find(name).GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
    /// <summary>
    /// Timestamps are compared in seconds throughout: 86400 for a day, 7200 for two hours.
    /// </summary>
    static double Now => Helpers.GetTimeStamp();

    void StartBackend(string needUpdate = "0")
    {
        backend = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { AppContext.BaseDirectory + "Backend.dll", port + "", needUpdate }, RedirectStandardOutput = true });
        // Blocks until the backend prints its first line, which serves as the sign that it has
        // started before any request is made.
        backend.StandardOutput.ReadLine();
        // Drains the rest of the redirected output without awaiting it; if that output were left
        // unread, a full pipe could stall the child when it writes.
        backend.StandardOutput.ReadToEndAsync();
    }

    // The game launched again, pointed at the backend stand-in on a free port (started unless told not).
    void LaunchWithBackend(string needUpdate = "0", bool start = true)
    {
        // Binding to port 0 lets the OS choose a free loopback port; the listener is stopped at
        // once so the backend can bind that port itself.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        if (start)
            StartBackend(needUpdate);
        // Set before Relaunch so the new run starts with this address; when start is false,
        // nothing is listening there yet.
        Environment.SetEnvironmentVariable("GAME_BACKEND", "http://127.0.0.1:" + port);
        Relaunch();
    }

    // WWW answers in real time: frames until done, bounded.
    static void Until(Func<bool> done)
    {
        // At most 300 frames with a 10 ms sleep after each, so about three seconds plus frame
        // time; the final assert fails the test if the condition never came true.
        for (int i = 0; i < 300 && !done(); i++, Thread.Sleep(10))
            Engine.Frame();
        Assert.True(done());
    }

    public override void Dispose()
    {
        // Only tests that started the backend have a process, and waiting for its exit makes sure
        // it is gone before the next test picks a port.
        if (backend != null)
        {
            backend.Kill();
            backend.WaitForExit();
        }
        base.Dispose();
    }

    // ---- 1. Gems and flags ----

    [Fact]
    public void AddRemoveAndRefreshGemsAndTooManyRemovedIsFlaggedOnLoad()
    {
        // Removing 10 from 7 goes below zero: both the HUD and the save show -3, and the gem sound
        // plays.
        Run(Goods + "AddGem 7");
        Assert.Equal(("7", 7), (Gems, ES2.Load<int>(Tag("gems"))));
        Run(Goods + "RemoveGems 10");
        Assert.Equal(("-3", -3), (Gems, ES2.Load<int>(Tag("gems"))));
        Assert.Equal("gem", InAudio.LastPlayed);

        // On load, the negative saved balance is shown as 0 and logged as PlusOrMinusGG, yet the
        // save keeps -3: RefreshFromSave brings -3 back, and with the key deleted it falls back to
        // 0.
        Relaunch();
        Assert.Equal("0", Gems);
        Assert.Contains("Type=PlusOrMinusGG", Log);
        Run(Goods + "RefreshFromSave");
        Assert.Equal("-3", Gems);
        ES2.Delete(Tag("gems"));
        Run(Goods + "RefreshFromSave");
        Assert.Equal("0", Gems);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The limit is inclusive: 10000 loads as it is, while 10001 is shown as 0 and logged.
    /// </summary>
    [Theory]
    [InlineData(10000, "10000", false)]
    [InlineData(10001, "0", true)]
    public void LoadFlagsABalanceAbove10000(int saved, string shown, bool flagged)
    {
        ES2.Save(saved, Tag("gems"));
        Relaunch();
        Assert.Equal(shown, Gems);
        Assert.Equal(flagged, Log.Contains("PlusOrMinusGG"));
    }

    [Fact]
    public void SpentOver650MarksOnlyYoungUnpaidAccounts()
    {
        // Spending adds up: 400 stays under 650, and another 300 makes 700, which sets the flag
        // with a BIGSPENDER event.
        Run(Goods + "Spent 400");
        Assert.False(Game.FukNut);
        Run(Goods + "Spent 300");
        Assert.True(Game.FukNut);
        Assert.Contains("Type=BIGSPENDER", Log);

        // After the flags are cleared, neither Spent(1) sets FukNut again: the first runs with a
        // purchase recorded, the second with the purchase deleted but a first game 11 days back.
        Game.FreeWilly();
        Game.goods.HasPurchased();
        Game.goods.Spent(1);
        ES2.Delete(Tag("purchased"));
        ES2.Save((int)Now - 11 * 86400, Tag("firstgame"));
        Game.goods.Spent(1);
        Assert.False(Game.FukNut);
    }

    [Fact]
    public void FlagMarkersAreWrittenAndReadAsCoded()
    {
        // Spending 700 sets FukNut, which FreeWilly then clears along with fingHacker and
        // confirmhack, while the ufo marker stays.
        Game.goods.Spent(700);
        Run("call GameController GameController.FreeWilly");
        Assert.False(GameController.fingHacker || ES2.Exists(Tag("confirmhack")) || Game.FukNut);
        Assert.True(ES2.Exists(Tag("ufo")));

        Run("call GameController GameController.Hack", "call GameController GameController.InventoryFucker");
        // h.es and p.es are written under raw file names, not through Tag.
        Assert.True(ES2.Exists("h.es") && ES2.Load<bool>(Tag("hakfk")) && Game.IsInventoryFucker());
        Assert.True(Game.PotentialHack() && Game.Hacker());
        // With p.es present, both PotentialHack and Hacker read false even though h.es is still
        // there.
        ES2.Save(true, "p.es");
        Assert.False(Game.PotentialHack() || Game.Hacker());

        // ManWTF makes Hacker true again even with p.es saved, and it stores confirmhack as the
        // string "true", not as a bool.
        Run(Goods + "ManWTF");
        Assert.True(GameController.fingHacker && Game.Hacker());
        Assert.Equal("true", ES2.Load<string>(Tag("confirmhack")));
        Assert.Contains("Type=ScoreHacker", Log);
    }

    // ---- 2. Ads ----

    [Fact]
    public void HonestServerTimeShowsMenuAdForGemsAndAdChestAtOtherEntry()
    {
        // The last ad chest is dated two hours back, so once honest server time arrives the chest
        // appears in town.
        ES2.Save<double>(Now - 7200, Tag("adChest"));
        LaunchWithBackend(start: false);
        GameObject button = Game.hud.adForGemButton;
        Run(Ads + "CheckForMenuAd");
        // Without server time, the menu ad stays hidden.
        Assert.False(button.activeSelf);
        StartBackend();
        // The first server check has already failed; 121 s passes the 120 s retry wait checked in
        // ServerCheckWithoutBackendRetriesAfter120Seconds, and Until then waits for the real
        // request.
        Run("wait 121");
        Until(() => ServerCheck.UPDATED);
        Run(Ads + "CheckForMenuAd");
        Assert.True(button.activeSelf);
        // Watching the ad grants 2 gems, hides the button and stamps menuAd with the current time.
        Run(Ads + "WatchAdForGems");
        Assert.False(button.activeSelf);
        Assert.Equal(2, Game.goods.Gems);
        Assert.InRange(ES2.Load<double>(Tag("menuAd")), Now - 5, Now);
        EnterTown();
        AdChest chest = Game.adPromo.currentChest.GetComponent<AdChest>();
        Assert.Equal(Game.town.otherEntry.position, chest.transform.position);
        Assert.False(Log.Contains("TIME HACKER") || ES2.Exists("ph.es"));

        // Hitting the chest opens a prompt; after Yes and one second the chest is gone, adChest is
        // restamped, and the private adChestDelay, read by reflection, holds a value from 15 to
        // 59.
        chest.TakeHit(1);
        Run("call YesNoPrompt UI_YesNoPrompt.Yes", "wait 1");
        Assert.False(chest.gameObject.activeInHierarchy);
        Assert.InRange(ES2.Load<double>(Tag("adChest")), Now - 5, Now);
        Assert.InRange((int)typeof(AdPromoController).GetField("adChestDelay", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.adPromo), 15, 59);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HonestServerTimeResumesTheSavedPlantAtItsStage()
    {
        EnterTown();
        Give("CarrotSeed", 1);
        Run("call Planting Planting.Interact CarrotSeed");
        int[] data = ES2.LoadArray<int>(Tag("planting"));
        data[0] = (int)Now + 30;                     // 30 of 60 s left: the second of three 20 s stages
        ES2.Save(data, Tag("planting"));
        // After the server check, the plant is placed at the stage that matches 30 s left.
        LaunchWithBackend();
        Until(() => ServerCheck.UPDATED);
        Run("wait 4");
        Assert.Equal("CarrotStage2", Host.Find("Plant").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ServerTimeADayBehindTheClockIsTamperAndShowsNothing()
    {
        ES2.Save<double>(Now - 7200, Tag("adChest"));
        Relaunch();
        // The server check is faked: UPDATED is set by hand and TS lies two days before the local
        // clock.
        ServerCheck.UPDATED = true;
        ServerCheck.TS = Now - 2 * 86400;
        Run(Ads + "CheckForMenuAd");
        EnterTown();
        Assert.False(Game.hud.adForGemButton.activeSelf);
        Assert.Null(Game.adPromo.currentChest);
        Assert.True(ES2.Exists("ph.es"));
        // The menu ad and the town chest both meet the mismatch, yet exactly one TIME HACKER line
        // is logged.
        Assert.Single(Log.Split('\n'), l => l == "WTF_New2 Type=TIME HACKER");
    }

    [Fact]
    public void AdManagerCountsViewsAndFailedAdFallsBackToAdMob()
    {
        int rewards = 0;
        // The view count survives the relaunch: one view in each launch gives 2.
        AdManager.instance.ShowAdWithCallback(() => rewards++);
        Relaunch();
        AdManager.instance.ShowAdWithCallback(() => rewards++);
        Assert.Equal(2, ES2.Load<int>(Tag("fixed_ad_view")));

        // Unsetting the static isInitialized through reflection makes the next ad fail; no reward
        // comes at once, and a second later the AdMob fallback pays it and counts amob_view.
        typeof(Advertisement).GetProperty("isInitialized").SetValue(null, false);
        AdManager.instance.ShowAdWithCallback(() => rewards++);
        Assert.Equal(2, rewards);
        Run("wait 1");
        Assert.Equal(3, rewards);
        Assert.Equal(1, ES2.Load<int>(Tag("amob_view")));
        Assert.Contains("Fail=ad", Log);
    }

    // ---- 3. Purchases ----

    [Fact]
    public void StoreShowsPricesAndSalePromoAndBuyingAnswersUnpaid()
    {
        Assert.Equal("10<sprite=6> 0.99", Game.hud.uiIap.prices[0].text);
        Assert.All(Game.hud.uiIap.buttons, b => Assert.True(b.interactable));
        // The pattern 7[12] accepts 71 or 72 hours, since the remaining time may round either way.
        Assert.Matches("150<sprite=6> for 0.99! Only 7[12] hours", Game.hud.salePromo.text.text);

        // Each path fails in its own way: the Buy button for index 1 is declined for gg_10000, an
        // unknown id is refused before purchasing, and restore is unsupported; no gems are
        // granted.
        Run("call Shop UI_Iap.Buy 1", "call PPPP PPPP.BuyProductID gg_nope", "call PPPP PPPP.RestorePurchases");
        Assert.Contains("IAP=OnPurchaseFailed gg_10000 FailReason: PaymentDeclined", Log);
        Assert.Contains("IAP=BuyProductID: FAIL. Not purchasing", Log);
        Assert.Contains("IAP=RestorePurchases FAIL. Not supported on this platform.", Log);
        Assert.Equal(0, Game.goods.Gems);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PaidPurchaseFailsValidationAndCountsUnderFp()
    {
        // With TestPaid set, the purchase completes but its receipt fails validation: each of the
        // two attempts is counted under fp_, and neither grants gems nor marks the account as
        // purchased.
        UnityPurchasing.TestPaid = true;
        Run("call PPPP PPPP.BuyProductID gg_2000", "call PPPP PPPP.BuyProductID gg_2000");
        Assert.Equal(2, ES2.Load<int>(Tag("fp_")));
        Assert.Contains("IAP=Invalid Receipt:gg_2000", Log);
        Assert.Equal(0, Game.goods.Gems);
        Assert.False(Game.goods.Purchased());
    }

    [Fact]
    public void SalePromoFollowsItsPlayerPrefsTimes()
    {
        Run("call SalePromo SalePromo.Buy", "call SalePromo SalePromo.Hide");
        Assert.Contains("IAP=OnPurchaseFailed gg_promo", Log);
        Assert.False(Game.hud.salePromo.gameObject.activeSelf);
        // PlayerPrefs floats keep 24 significant bits, so a seconds timestamp this large is stored
        // only to within about a minute; hence the ±300 s window.
        Assert.InRange(PlayerPrefs.GetFloat("promosale"), Now - 300, Now + 300);

        // With a purchase recorded and the normal promo hidden an hour ago, the holiday offer
        // stays hidden while it ends 50 hours out, and it shows at 24 hours as 23 or 24 remaining.
        Game.goods.HasPurchased();
        PlayerPrefs.SetFloat("promosale", (float)Now - 3600);
        PlayerPrefs.SetFloat("gg_holiday", (float)Now + 50 * 3600);
        Relaunch();
        Assert.False(Game.hud.salePromo.gameObject.activeSelf);
        PlayerPrefs.SetFloat("gg_holiday", (float)Now + 24 * 3600);
        Relaunch();
        Assert.Matches("650<sprite=6> for 0.99! Only 2[34] hours", Game.hud.salePromo.text.text);
        // Hiding the holiday offer overwrites gg_holiday with the current time.
        Run("call SalePromo SalePromo.Buy", "call SalePromo SalePromo.Hide");
        Assert.Contains("IAP=OnPurchaseFailed gg_holiday", Log);
        Assert.InRange(PlayerPrefs.GetFloat("gg_holiday"), Now - 300, Now + 300);
    }

    // ---- 4. Screenshot ----

    [Fact]
    public void GameOverFlashesWritesScreenshotAndShowsIt()
    {
        // Showing game over flashes with the camera sound; a second later the flash is off,
        // screenshot.png has been written, and its 400-pixel-wide texture is shown.
        Run("call GameOver UI_GameOver.Show");
        Assert.True(Game.hud.flash.gameObject.activeSelf && Game.hud.gameover.gameObject.activeSelf);
        Assert.Equal("camera", InAudio.LastPlayed);
        Run("wait 1");
        Assert.False(Game.hud.flash.gameObject.activeSelf);
        Assert.Equal(0x89, File.ReadAllBytes(Path.Combine(dir, "screenshot.png"))[0]);
        Assert.Equal(400, Game.hud.gameover.screenshotImage.sprite.texture.width);
        Assert.Empty(Engine.Errors);
    }

    // ---- 5. Server check and promo ----

    [Theory]
    [InlineData("0")]
    [InlineData("1")]
    public void ServerCheckFillsItsValuesFromTheBackend(string needUpdate)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");  // a comma for the decimal point
        // The culture is restored in finally, so a failed wait cannot leak de-DE into later tests;
        // values parsed under it must still come out as 1.0 and 1.07.
        try { LaunchWithBackend(needUpdate); Until(() => ServerCheck.UPDATED); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.InRange(ServerCheck.TS, Now - 5, Now + 1);
        Assert.Equal((1.0f, 1.07f, needUpdate == "1"), (ServerCheck.SERVERVER, ServerCheck.SERVERBUILDVER, ServerCheck.NEEDUPDATE));
        // dds is read with a default of 1, so getting 0 proves the check wrote it.
        Assert.Equal(0, PlayerPrefs.GetInt("dds", 1));
        Assert.Equal("127.0.0.1", ServerCheck.MYIP);
        // Relaunched with nothing listening, MANVER keeps 1.07 from the run that asked for an
        // update and is 0 otherwise, so the value came from the save rather than from a fetch.
        LaunchWithBackend(start: false);
        Assert.Equal(needUpdate == "1" ? 1.07f : 0f, ServerCheck.MANVER);
    }

    [Fact]
    public void ServerCheckWithoutBackendRetriesAfter120Seconds()
    {
        LaunchWithBackend(start: false);
        // A probe to the same empty port marks when a refused request has come back; one more
        // frame lets the game handle its own failed check.
        var probe = new WWW("http://127.0.0.1:" + port);
        Until(() => probe.error != null);
        Engine.Frame();
        StartBackend();
        // 110 s of game time falls short of the 120 s wait, and the sleep and frame give any
        // request a chance to land, so UPDATED must still be false; 12 more seconds make 122, and
        // the retry succeeds.
        Engine.Run(110);
        Thread.Sleep(300);
        Engine.Frame();
        Assert.False(ServerCheck.UPDATED);
        Engine.Run(12);
        Until(() => ServerCheck.UPDATED);
    }

    [Fact]
    public void PromoLoadsRowAndImageAndGoPromoOpensLink()
    {
        LaunchWithBackend();
        var menuImage = Host.Find("MenuPromo").GetComponent<UnityEngine.UI.Image>();
        Until(() => menuImage.sprite != null);
        // The menu and game over promos share one sprite object, so the image is loaded once.
        Assert.Equal(4, menuImage.sprite.texture.width);
        Assert.Same(menuImage.sprite, Host.Find("GameOverPromo").GetComponent<UnityEngine.UI.Image>().sprite);

        // GoPromo prints the store link and logs a click for the game over promo.
        Assert.Contains("OpenURL ms-windows-store://pdp/?ProductId=9nblggh2k048", Printed("call Promo Promo.GoPromo"));
        Assert.Contains("Click=GameoverPromo_1", Log);
    }

    // ---- 6. Language ----

    [Theory]
    [InlineData("Spanish", 3, "Un jugador")]
    [InlineData("French", 0, "Single Player")]
    public void FirstStartPicksLanguageFromSystemLanguage(string system, int saved, string label)
    {
        // The system language is set through GAME_LANG, and deleting playerprefs.json makes this a
        // first start; Spanish maps to index 3, while French, which is not in the cycle, falls
        // back to 0 with the English label.
        Environment.SetEnvironmentVariable("GAME_LANG", system);
        File.Delete(Path.Combine(dir, "playerprefs.json"));   // a first start: nothing saved yet
        Relaunch();
        Assert.Equal(saved, PlayerPrefs.GetInt("current_lang", -1));
        Assert.Equal(label, Label("SingleplayerButton"));
    }

    [Fact]
    public void SwitchLanguageCyclesRelabelsAndSaves()
    {
        // The labels follow the cycle from index 0: each switch moves one place on, so labels[i]
        // belongs to index i + 1 and the fifth switch wraps to 0; the multiplayer label never
        // changes.
        string[] labels = { "單人遊戲", "单人游戏", "Un jugador", "Um jogador", "Single Player" };
        for (int i = 0; i < labels.Length; i++)
        {
            Run(Lang);
            Assert.Equal((labels[i], "Multiplayer"), (Label("SingleplayerButton"), Label("MultiplayerButton")));
            Assert.Equal((i + 1) % 5, PlayerPrefs.GetInt("current_lang"));
        }
        // Three more switches reach index 3, which is Spanish; a key with no translation comes
        // back as itself.
        Run(Lang, Lang, Lang);
        Assert.Equal("Sí", Game.lang.Translate("Yes"));
        Assert.Equal("No such key", Game.lang.Translate("No such key"));
        // The saved index is applied again on relaunch.
        Relaunch();
        Assert.Equal("Un jugador", Label("SingleplayerButton"));
    }

    // ---- 7. Sound ----

    [Fact]
    public void TogglesFlipSaveAndMuteFolderAndMusicGroups()
    {
        // From the default on state, each toggle saves 0; on relaunch the muted state is applied
        // to the sound node's volume and to every music group.
        Run(Sound + "ToggleSound true", Sound + "ToggleMusic true");
        Assert.Equal(0, PlayerPrefs.GetInt("sound") + PlayerPrefs.GetInt("music"));
        Relaunch();
        var node = Host.Find("SoundNode").GetComponent<InAudioNode>();
        Assert.Equal(0f, node.volume);
        Assert.All(Game.sound.musicGroups, g => Assert.True(g.muted));
        // Toggling back saves 1 for each setting and unmutes the groups.
        Run(Sound + "ToggleSound true", Sound + "ToggleMusic true");
        Assert.Equal((1f, 2), (node.volume, PlayerPrefs.GetInt("sound") + PlayerPrefs.GetInt("music")));
        Assert.All(Game.sound.musicGroups, g => Assert.False(g.muted));
        Assert.Contains("Click=Turning music OFF", Log);
    }

    [Fact]
    public void PlaySfxPlaysTheNamedSoundAndEachMusicSwitchPlaysItsGroup()
    {
        // An unknown name plays nothing, so coin stays the last sound.
        Run(Sound + "PlaySfx coin", Sound + "PlaySfx none");
        Assert.EndsWith("last sound coin\n", Host.Screen());
        // Each call leaves exactly one group playing, (i + 1) % 6: night plays group 1, and day,
        // the last call, plays group 0.
        string[] calls = { "PlayNightMusic", "PlayArenaMusic", "PlaySpinShop", "PlayBossMusic", "PlayXMASMusic", "PlayDayMusic" };
        for (int i = 0; i < calls.Length; i++)
        {
            Run(Sound + calls[i]);
            Assert.Equal(new[] { (i + 1) % 6 }, Enumerable.Range(0, 6).Where(g => Game.sound.musicGroups[g].playing));
            Assert.EndsWith("last sound " + Game.sound.musicGroups[(i + 1) % 6].name + "\n", Host.Screen());
        }
        // Pausing stops group 0, and after 3.1 s it is playing again.
        Run(Sound + "PauseAndResumeCurrentMusic");
        Assert.False(Game.sound.musicGroups[0].playing);
        Run("wait 3.1");
        Assert.True(Game.sound.musicGroups[0].playing);
        Assert.Empty(Engine.Errors);
    }

    // ---- 8. Analytics ----

    string[] LogAll()
    {
        File.Delete(Path.Combine(dir, "analytics.log"));
        LogClick("c");
        LogTokenBuy("t");
        LogCoinBuy("b");
        LogGemExchange("g", 5);
        LogFail("f");
        LogSuccess("s");
        LogTransaction("USD", "0.99", "gg_2000", "Windows");
        LogWTF("u", "w");
        LogEquip("e");
        LogUpgrade("weapon", "3");
        LogSurvivalCraft("sc");
        LogCraft("cr");
        LogCombine("co");
        LogScreen("sh");
        LogDead("12", "Slime");
        LogAchievementClaim("a");
        LogFBPID("p");
        return File.Exists(Path.Combine(dir, "analytics.log")) ? Log.TrimEnd('\n').Split('\n') : new string[0];
    }

    [Fact]
    public void EachLogWritesItsEventPrefixedWhenFlaggedAndNothingWhenOff()
    {
        // Only these seven events gain the HACK_ prefix, and only while the account is flagged, as
        // it is at the start of each test. Arguments are also reordered or decorated: GemsLeft
        // comes before Item, Id is built as type_id, and level is lv_ plus the number.
        string[] prefixed = { "Click Click=c", "TokenBuy Item=t", "CoinBuy Item=b", "GemUse GemsLeft=5 Item=g", "Fail Fail=f", "Success Success=s",
            "Purchase Currency=USD Price=0.99 Title=gg_2000 Platform=Windows" };
        string[] plain = { "WTF_New2 Type=w", "Equip Equip=e", "Upgrade Type=weapon Id=weapon_3", "SurvivalCraft SurvivalCraft=sc", "Craft Craft=cr",
            "Combine Combine=co", "Screen Screen=sh", "Dead level=lv_12 killedBy=Slime", "AchievementClaim AchievementClaim=a", "FBPostID PostID=p" };
        Assert.Equal(prefixed.Select(l => "HACK_" + l).Concat(plain), LogAll());
        // Once the flags are cleared, no line is prefixed; with logging off, no file is written at
        // all.
        Game.FreeWilly();
        Assert.Equal(prefixed.Concat(plain), LogAll());
        MyAnalytics.logging = false;
        Assert.Empty(LogAll());
    }
}
