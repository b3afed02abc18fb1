using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class ServicesTests : GameTest, IDisposable
{
    Process backend;

    static string Tag(string t) => Definitions.m_CharacterSavePath + "&tag=" + t;
    string Log => File.ReadAllText(Path.Combine(dir, "analytics.log"));
    static string Label(string name) => Host.Find(name).GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    void StartBackend(int port, string needUpdate = "0")
    {
        backend = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Backend.dll")}\" {port} {needUpdate}") { RedirectStandardOutput = true });
        backend.StandardOutput.ReadLine();
        backend.StandardOutput.ReadToEndAsync();
    }

    /// <summary>Starts the backend stand-in and launches the game again pointed at it.</summary>
    void LaunchWithBackend(string needUpdate = "0", int port = 0, bool start = true)
    {
        port = port == 0 ? FreePort() : port;
        if (start)
            StartBackend(port, needUpdate);
        Environment.SetEnvironmentVariable("GAME_BACKEND", "http://127.0.0.1:" + port);
        Relaunch();
    }

    /// <summary>WWW answers in real time: runs frames until done, bounded.</summary>
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
        {
            Engine.Frame();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    static void EnterTown() => Run("call CharacterCreate CharacterCreateController.SetNickname Ann",
        "call CharacterCreate CharacterCreateController.Create", "call NetworkManager NetworkManager.Singleplayer", "wait 1");

    public new void Dispose()
    {
        if (backend != null && !backend.HasExited)
            backend.Kill();
        Environment.SetEnvironmentVariable("GAME_BACKEND", null);
        Environment.SetEnvironmentVariable("GAME_LANG", null);
        base.Dispose();
    }

    // ---- 1. Gems and flags ----

    [Fact]
    public void AddAndRemoveGemsShowSaveAndTooManyRemovedIsFlaggedOnLoad()
    {
        Run("call GoodsController GoodsController.AddGem 7");
        Assert.Equal("7", Game.hud.uiGems.inGameGemCount.text);
        Assert.Equal(7, ES2.Load<int>(Tag("gems")));

        Run("call GoodsController GoodsController.RemoveGems 10");
        Assert.Equal("-3", Game.hud.uiGems.inGameGemCount.text);
        Assert.Equal(-3, ES2.Load<int>(Tag("gems")));
        Assert.Equal("gem", InAudio.LastPlayed);

        Relaunch();
        Assert.Equal("0", Game.hud.uiGems.inGameGemCount.text);
        Assert.Contains("Type=PlusOrMinusGG", Log);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(10000, "10000", false)]
    [InlineData(10001, "0", true)]
    public void LoadFlagsABalanceAbove10000(int saved, string shown, bool flagged)
    {
        ES2.Save(saved, Tag("gems"));
        Relaunch();
        Assert.Equal(shown, Game.hud.uiGems.inGameGemCount.text);
        Assert.Equal(flagged, Log.Contains("PlusOrMinusGG"));
    }

    [Fact]
    public void RefreshFromSaveReloadsWithoutRangeCheckAndZeroWithoutSave()
    {
        ES2.Save(20000, Tag("gems"));
        Run("call GoodsController GoodsController.RefreshFromSave");
        Assert.Equal(20000, Game.goods.Gems);
        Assert.Equal("20000", Game.hud.uiGems.inGameGemCount.text);
        Assert.DoesNotContain("PlusOrMinusGG", Log);

        ES2.Delete(Tag("gems"));
        Run("call GoodsController GoodsController.RefreshFromSave");
        Assert.Equal("0", Game.hud.uiGems.inGameGemCount.text);
    }

    [Fact]
    public void SpentOver650OnYoungUnpaidAccountWritesFuknut()
    {
        Run("call GoodsController GoodsController.Spent 400");
        Assert.False(Game.FukNut);
        Run("call GoodsController GoodsController.Spent 300");
        Assert.True(Game.FukNut);
        Assert.Contains("Type=BIGSPENDER", Log);
    }

    [Fact]
    public void SpentOver650IsNotMarkedForPaidOrOldAccounts()
    {
        Game.goods.HasPurchased();
        Game.goods.Spent(700);
        Assert.False(Game.FukNut);

        ES2.Delete(Tag("purchased"));
        ES2.Save((int)Helpers.GetTimeStamp() - 11 * 86400, Tag("firstgame"));
        Game.goods.Spent(1);
        Assert.False(Game.FukNut);
    }

    [Fact]
    public void FlagMarkersAreWrittenAndReadAsCoded()
    {
        Assert.True(GameController.fingHacker);
        Assert.Equal("true", ES2.Load<string>(Tag("confirmhack")));
        Game.goods.Spent(700);

        Run("call GameController GameController.FreeWilly");
        Assert.False(GameController.fingHacker);
        Assert.False(ES2.Exists(Tag("confirmhack")) || Game.FukNut);
        Assert.True(ES2.Exists(Tag("ufo")));

        Run("call GameController GameController.Hack", "call GameController GameController.InventoryFucker");
        Assert.True(ES2.Exists("h.es") && ES2.Load<bool>(Tag("hakfk")));
        Assert.True(Game.PotentialHack() && Game.Hacker() && Game.IsInventoryFucker());
        ES2.Save(true, "p.es");
        Assert.False(Game.PotentialHack() || Game.Hacker());

        Run("call GoodsController GoodsController.ManWTF");
        Assert.True(GameController.fingHacker && Game.Hacker());
        Assert.Equal("true", ES2.Load<string>(Tag("confirmhack")));
        Assert.Contains("Type=ScoreHacker", Log);
    }

    // ---- 2. Ads ----

    [Fact]
    public void WatchAdForGemsRewardsTwoGemsHidesButtonAndSavesTime()
    {
        Game.hud.adForGemButton.SetActive(true);
        Run("call AdPromoController AdPromoController.WatchAdForGems");
        Assert.False(Game.hud.adForGemButton.activeSelf);
        Assert.Equal(2, Game.goods.Gems);
        Assert.InRange(ES2.Load<double>(Tag("menuAd")), Helpers.GetTimeStamp() - 5, Helpers.GetTimeStamp());
        Assert.Equal(1, ES2.Load<int>(Tag("fixed_ad_view")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HonestServerTimeShowsMenuAdAndSpawnsAdChestAtOtherEntry()
    {
        ES2.Save<double>(Helpers.GetTimeStamp() - 7200, Tag("adChest"));
        LaunchWithBackend();
        Run("call AdPromoController AdPromoController.CheckForMenuAd");
        Assert.False(Game.hud.adForGemButton.activeSelf);

        Until(() => ServerCheck.UPDATED);
        Run("call AdPromoController AdPromoController.CheckForMenuAd");
        Assert.True(Game.hud.adForGemButton.activeSelf);
        EnterTown();
        AdChest chest = Game.adPromo.currentChest.GetComponent<AdChest>();
        Assert.Equal(Game.town.otherEntry.position, chest.transform.position);
        Assert.DoesNotContain("TIME HACKER", Log);
        Assert.False(ES2.Exists("ph.es"));

        chest.TakeHit(1);
        Run("call YesNoPrompt UI_YesNoPrompt.Yes", "wait 1");
        Assert.False(chest.gameObject.activeInHierarchy);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ItemDrop>());
        Assert.InRange(ES2.Load<double>(Tag("adChest")), Helpers.GetTimeStamp() - 5, Helpers.GetTimeStamp());
        Assert.InRange((int)typeof(AdPromoController).GetField("adChestDelay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Game.adPromo), 15, 59);
        Game.adPromo.CheckForAdPromo();
        Assert.False(chest.gameObject.activeInHierarchy);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ServerTimeADayBehindTheClockIsTamperAndShowsNothing()
    {
        ES2.Save<double>(Helpers.GetTimeStamp() - 7200, Tag("adChest"));
        Relaunch();
        ServerCheck.UPDATED = true;
        ServerCheck.TS = Helpers.GetTimeStamp() - 2 * 86400;
        Run("call AdPromoController AdPromoController.CheckForMenuAd");
        EnterTown();
        Assert.False(Game.hud.adForGemButton.activeSelf);
        Assert.Null(Game.adPromo.currentChest);
        Assert.True(ES2.Exists("ph.es"));
        Assert.Single(Log.Split('\n'), l => l == "WTF_New2 Type=TIME HACKER");
    }

    [Fact]
    public void AdManagerCountsViewsAndFailedAdFallsBackToAdMob()
    {
        int rewards = 0;
        AdManager.instance.ShowAdWithCallback(() => rewards++);
        Relaunch();
        AdManager.instance.ShowAdWithCallback(() => rewards++);
        Assert.Equal(2, ES2.Load<int>(Tag("fixed_ad_view")));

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
        Assert.Equal("2000<sprite=6> 0.99", Game.hud.uiIap.prices[4].text);
        Assert.All(Game.hud.uiIap.buttons, b => Assert.True(b.interactable));
        Assert.True(Game.hud.salePromo.gameObject.activeSelf);
        Assert.Matches("150<sprite=6> for 0.99! Only 7[12] hours", Game.hud.salePromo.text.text);

        Run("call Shop UI_Iap.Buy 1", "call PPPP PPPP.BuyProductID gg_nope", "call PPPP PPPP.RestorePurchases");
        Assert.Contains("IAP=OnPurchaseFailed gg_10000 FailReason: PaymentDeclined", Log);
        Assert.Contains("IAP=BuyProductID: FAIL. Not purchasing product, either is not found", Log);
        Assert.Contains("IAP=RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", Log);
        Assert.Equal(0, Game.goods.Gems);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PaidPurchaseFailsValidationAndCountsUnderFp()
    {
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
        Assert.InRange((double)PlayerPrefs.GetFloat("promosale"), Helpers.GetTimeStamp() - 300, Helpers.GetTimeStamp() + 300);

        Game.goods.HasPurchased();
        PlayerPrefs.SetFloat("promosale", (float)Helpers.GetTimeStamp() - 3600);
        PlayerPrefs.SetFloat("gg_holiday", (float)Helpers.GetTimeStamp() + 50 * 3600);
        Relaunch();
        Assert.False(Game.hud.salePromo.gameObject.activeSelf);

        PlayerPrefs.SetFloat("gg_holiday", (float)Helpers.GetTimeStamp() + 24 * 3600);
        Relaunch();
        Assert.Matches("650<sprite=6> for 0.99! Only 2[34] hours", Game.hud.salePromo.text.text);
        Run("call SalePromo SalePromo.Buy", "call SalePromo SalePromo.Hide");
        Assert.Contains("IAP=OnPurchaseFailed gg_holiday", Log);
        Assert.InRange((double)PlayerPrefs.GetFloat("gg_holiday"), Helpers.GetTimeStamp() - 300, Helpers.GetTimeStamp() + 300);
    }

    // ---- 4. Screenshot ----

    [Fact]
    public void GameOverFlashesWritesScreenshotAndShowsIt()
    {
        Run("call GameOver UI_GameOver.Show");
        Assert.True(Game.hud.flash.gameObject.activeSelf);
        Assert.Equal("camera", InAudio.LastPlayed);
        Run("wait 1");
        Assert.False(Game.hud.flash.gameObject.activeSelf);
        byte[] png = File.ReadAllBytes(Path.Combine(dir, "screenshot.png"));
        Assert.Equal(0x89, png[0]);
        Assert.Equal(400, Game.hud.gameover.screenshotImage.sprite.texture.width);
        Assert.True(Game.hud.gameover.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    // ---- 5. Server check and promo ----

    [Theory]
    [InlineData("0")]
    [InlineData("1")]
    public void ServerCheckFillsItsValuesFromTheBackend(string needUpdate)
    {
        LaunchWithBackend(needUpdate);
        Until(() => ServerCheck.UPDATED);
        Assert.InRange(ServerCheck.TS, Helpers.GetTimeStamp() - 5, Helpers.GetTimeStamp() + 1);
        Assert.Equal(1.0f, ServerCheck.SERVERVER);
        Assert.Equal(1.07f, ServerCheck.SERVERBUILDVER);
        Assert.Equal(needUpdate == "1", ServerCheck.NEEDUPDATE);
        Assert.Equal(0, PlayerPrefs.GetInt("dds", 1));
        Assert.Equal("127.0.0.1", ServerCheck.MYIP);

        LaunchWithBackend(port: 1, start: false);
        Assert.Equal(needUpdate == "1" ? 1.07f : 0f, ServerCheck.MANVER);
    }

    [Fact]
    public void ServerCheckWithoutBackendRetriesAfter120Seconds()
    {
        int port = FreePort();
        LaunchWithBackend(port: port, start: false);
        var probe = new WWW("http://127.0.0.1:" + port);
        Until(() => probe.error != null);
        Engine.Frame();
        StartBackend(port);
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
        Until(() => menuImage.sprite != null && menuImage.sprite.texture != null);
        Assert.Equal(4, menuImage.sprite.texture.width);
        Assert.Same(menuImage.sprite, Host.Find("GameOverPromo").GetComponent<UnityEngine.UI.Image>().sprite);

        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Run("call Promo Promo.GoPromo"); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL ms-windows-store://pdp/?ProductId=9nblggh2k048", output.ToString());
        Assert.Contains("Click=GameoverPromo_1", Log);
    }

    // ---- 6. Language ----

    [Theory]
    [InlineData("Spanish", 3, "Un jugador")]
    [InlineData("French", 0, "Single Player")]
    public void FirstStartPicksLanguageFromSystemLanguage(string system, int saved, string label)
    {
        Environment.SetEnvironmentVariable("GAME_LANG", system);
        PlayerPrefs.DeleteKey("current_lang");
        Relaunch();
        Assert.Equal(saved, PlayerPrefs.GetInt("current_lang", -1));
        Assert.Equal(label, Label("SingleplayerButton"));
    }

    [Fact]
    public void SwitchLanguageCyclesRelabelsAndSaves()
    {
        string[] labels = { "單人遊戲", "单人游戏", "Un jugador", "Um jogador", "Single Player" };
        for (int i = 0; i < labels.Length; i++)
        {
            Run("call LanguageController LanguageController.SwitchLanguage");
            Assert.Equal(labels[i], Label("SingleplayerButton"));
            Assert.Equal("Multiplayer", Label("MultiplayerButton"));
            Assert.Equal((i + 1) % 5, PlayerPrefs.GetInt("current_lang"));
        }
        Run("call LanguageController LanguageController.SwitchLanguage", "call LanguageController LanguageController.SwitchLanguage",
            "call LanguageController LanguageController.SwitchLanguage");
        Assert.Equal("Sí", Game.lang.Translate("Yes"));
        Assert.Equal("No such key", Game.lang.Translate("No such key"));
        Relaunch();
        Assert.Equal("Un jugador", Label("SingleplayerButton"));
    }

    // ---- 7. Sound ----

    [Fact]
    public void TogglesFlipSaveAndMute()
    {
        var node = Host.Find("SoundNode").GetComponent<InAudioNode>();
        Run("call SoundController SoundController.ToggleSound true", "call SoundController SoundController.ToggleMusic true");
        Assert.Equal(0f, node.volume);
        Assert.All(Game.sound.musicGroups, g => Assert.True(g.muted));
        Assert.Equal(0, PlayerPrefs.GetInt("sound") + PlayerPrefs.GetInt("music"));
        Assert.Contains("Click=Turning music OFF", Log);

        Relaunch();
        Assert.Equal(0f, Host.Find("SoundNode").GetComponent<InAudioNode>().volume);
        Assert.All(Game.sound.musicGroups, g => Assert.True(g.muted));
        Run("call SoundController SoundController.ToggleSound true", "call SoundController SoundController.ToggleMusic true");
        Assert.All(Game.sound.musicGroups, g => Assert.False(g.muted));
        Assert.Equal(2, PlayerPrefs.GetInt("sound") + PlayerPrefs.GetInt("music"));
    }

    [Fact]
    public void PlaySfxPlaysTheNamedSound()
    {
        Run("call SoundController SoundController.PlaySfx coin");
        Assert.Equal("coin", InAudio.LastPlayed);
        Run("call SoundController SoundController.PlaySfx none");
        Assert.Equal("coin", InAudio.LastPlayed);
    }

    [Fact]
    public void EachMusicSwitchPlaysItsGroupAndPauseResumes()
    {
        string[] calls = { "PlayNightMusic", "PlayArenaMusic", "PlayBossMusic", "PlaySpinShop", "PlayXMASMusic", "PlayDayMusic" };
        int[] groups = { 1, 2, 4, 3, 5, 0 };
        for (int i = 0; i < calls.Length; i++)
        {
            Run("call SoundController SoundController." + calls[i]);
            Assert.Equal(new[] { groups[i] }, Enumerable.Range(0, 6).Where(g => Game.sound.musicGroups[g].playing));
        }
        Run("call SoundController SoundController.PauseAndResumeCurrentMusic");
        Assert.False(Game.sound.musicGroups[0].playing);
        Run("wait 3.1");
        Assert.True(Game.sound.musicGroups[0].playing);
        Assert.Empty(Engine.Errors);
    }

    // ---- 8. Analytics ----

    static void LogAll()
    {
        MyAnalytics.LogClick("c");
        MyAnalytics.LogTokenBuy("t");
        MyAnalytics.LogCoinBuy("b");
        MyAnalytics.LogGemExchange("g", 5);
        MyAnalytics.LogFail("f");
        MyAnalytics.LogSuccess("s");
        MyAnalytics.LogTransaction("USD", "0.99", "gg_2000", "Windows");
        MyAnalytics.LogWTF("u", "w");
        MyAnalytics.LogEquip("e");
        MyAnalytics.LogUpgrade("weapon", "3");
        MyAnalytics.LogSurvivalCraft("sc");
        MyAnalytics.LogCraft("cr");
        MyAnalytics.LogCombine("co");
        MyAnalytics.LogScreen("sh");
        MyAnalytics.LogDead("12", "Slime");
        MyAnalytics.LogAchievementClaim("a");
        MyAnalytics.LogFBPID("p");
    }

    [Fact]
    public void EachLogWritesItsEventPrefixedWhenFlaggedAndNothingWhenOff()
    {
        string[] prefixed = { "Click Click=c", "TokenBuy Item=t", "CoinBuy Item=b", "GemUse GemsLeft=5 Item=g", "Fail Fail=f", "Success Success=s",
            "Purchase Currency=USD Price=0.99 Title=gg_2000 Platform=Windows" };
        string[] plain = { "WTF_New2 Type=w", "Equip Equip=e", "Upgrade Type=weapon Id=weapon_3", "SurvivalCraft SurvivalCraft=sc", "Craft Craft=cr",
            "Combine Combine=co", "Screen Screen=sh", "Dead level=lv_12 killedBy=Slime", "AchievementClaim AchievementClaim=a", "FBPostID PostID=p" };
        File.Delete(Path.Combine(dir, "analytics.log"));
        LogAll();
        Assert.Equal(prefixed.Select(l => "HACK_" + l).Concat(plain), Log.TrimEnd('\n').Split('\n'));

        Game.FreeWilly();
        File.Delete(Path.Combine(dir, "analytics.log"));
        LogAll();
        Assert.Equal(prefixed.Concat(plain), Log.TrimEnd('\n').Split('\n'));

        MyAnalytics.logging = false;
        LogAll();
        Assert.Equal(17, Log.TrimEnd('\n').Split('\n').Length);
    }
}
