/*
 * Exercises multiplayer login, rooms, friends, trade nodes, cloud saves and scores through host
 * commands and direct calls on Photon, Google Play Games and the game objects. Online makes a
 * hero, goes to multiplayer and runs FindGame, with short waits so the connection callbacks run
 * between steps. No second client ever connects: a PhotonPlayer is built in the test and handed to
 * NetworkManager callbacks through Photon, or to the trade controller directly. Relaunch shows
 * what friends, trade posts and saves keep across a restart, and most tests end by asserting that
 * Engine.Errors stayed empty.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
    /// <summary>
    /// Prefix for NetworkManager host commands; the method name and any arguments are appended.
    /// </summary>
    const string NM = "call NetworkManager NetworkManager.";

    /// <summary>
    /// After this the hero is in the room FindGame created, owning trade node 0.
    /// </summary>
    static void Online(string nick) { NewHero(nick); Run(NM + "Multiplayer", "wait 0.2", NM + "FindGame", "wait 0.2"); }
    /// <summary>
    /// Searches TradeNode{i} and all its children, inactive ones included, for the first component
    /// on an object with the given name; Enumerable.First throws when none matches.
    /// </summary>
    static T Part<T>(int i, string part) where T : Component => System.Linq.Enumerable.First(Host.Find("TradeNode" + i).GetComponentsInChildren<T>(true), c => c.gameObject.name == part);
    /// <summary>
    /// Trade node labels are TextMesh objects, read by child name such as Cost, Qty or PlayerName.
    /// </summary>
    static string Node(int i, string part) => Part<TextMesh>(i, part).text;
    // Photon calls its callbacks by name; a second player can only come this way here.
    static void Photon(string callback, params object[] args) =>
        typeof(NetworkManager).GetMethod(callback, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Game.networkManager, args);

    [Fact]
    public void MultiplayerSendsAuthValuesCountsSessionAndJoinsLobby()
    {
        // The address set here comes back as the ip parameter of the auth query.
        ServerCheck.MYIP = "127.0.0.1";
        NewHero("Bob");
        Run(NM + "Multiplayer");
        Assert.True(Game.hud.loading.activeSelf);
        Run("wait 0.2");

        // The query carries, in order, a hash of a build-based string, the uid, the device id, ip,
        // nickname, h, se and the session count ses.
        string auth = PhotonNetwork.AuthValues.AuthGetParameters;
        Assert.Equal("c=" + Helpers.Md5Sum("CBCS2_" + Definitions.BuildVersion) + "&u=" + Game.uid + "&did=" + SystemInfo.deviceUniqueIdentifier
            + "&ip=127.0.0.1&nn=Bob&h=1&se=us.50&ses=1", auth);
        // The saved count reads 2 while ses sent 1: the value sent is the one from before the
        // increment.
        Assert.Equal(2, ES2.Load<int>(Tag("session")));
        Assert.False(PhotonNetwork.offlineMode);
        Assert.False(Game.hud.loading.activeSelf);

        // A retry sends the new count alone; new auth values get the added ones again.
        Run(NM + "Multiplayer", "wait 0.2");
        // The count goes up by one per Multiplayer call, so ses runs 1, 2, 3 across the three
        // attempts.
        Assert.EndsWith("&se=us.50&ses=2", PhotonNetwork.AuthValues.AuthGetParameters);
        Run(NM + "RestoreUIDUpdate", NM + "Multiplayer", "wait 0.2");
        Assert.EndsWith("&ip=127.0.0.1&nn=Bob&h=1&se=us.50&ses=3", PhotonNetwork.AuthValues.AuthGetParameters);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MasterPlacesASavedTrapWithItsZoneHpAndAmmo()
    {
        Online("Bob");
        Run(NM + "StartingGame", "wait 0.2");
        // Zone 2, HP 7 and ammo 55 are passed here; the spawned trap carries the zone as its first
        // instantiation data item.
        Game.dropManager.PlaceItem(new Vector3(3, 1, 5), Resources.Load<ItemAsset>("GunTrap"), 2, false, true, 7, 55);
        GunTrap trap = Object.FindObjectOfType<GunTrap>();
        Assert.Equal((2, 7, 55), ((int)trap.photonView.instantiationData[0], trap.HP, trap.CurrentAmmo));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FindGameCreatesRoomThenStartAndDisconnectGoOffline()
    {
        Online("Bob");
        // The room FindGame creates is visible, the player starts in zone -1, and trade node 0
        // belongs to them.
        Assert.True(PhotonNetwork.room.visible);
        Assert.Equal(-1, PhotonNetwork.player.customProperties["zone"]);
        Assert.Equal("Bob\n", Text("PlayersText"));
        Assert.Same(PhotonNetwork.player, Game.trade.nodes[0].Owner);
        Assert.Equal("Bob", Node(0, "PlayerName"));

        // StartingGame marks the room started and puts the game into play.
        Run(NM + "StartingGame", "wait 0.2");
        Assert.Equal(true, PhotonNetwork.room.customProperties["started"]);
        Assert.True(Game.Playing);

        // A disconnect the game makes itself goes back to offline mode; the session goes on there.
        Run(NM + "Disconnect", "wait 0.2");
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(Game.Playing);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PrivateRoomIsHiddenExceptInAlpha(bool alpha)
    {
        // ALPHA is a static field, so the next test's Relaunch puts it back to its load value.
        GameController.ALPHA = alpha;
        NewHero("Bob");
        Run(NM + "Multiplayer", "wait 0.2", NM + "CreatePrivateRoom", "wait 0.2");
        Assert.Equal(alpha, PhotonNetwork.room.visible);
    }

    [Fact]
    public void JoinFriendGameFailsQuietlyUnlessTheGameIsFull()
    {
        NewHero("Bob");
        // Joining a room that does not exist leaves the player out of any room, on the main panel,
        // with no message shown.
        Run(NM + "Multiplayer", "wait 0.2", NM + "JoinFriendGame NoSuchRoom", "wait 0.2");
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(Game.hud.menu.mainPanel.activeSelf);
        Assert.False(Game.hud.message.text.gameObject.activeSelf);

        // The callback takes one object array holding code and text, so the array is cast to
        // object to be passed as that single argument and not spread as the params list; only the
        // game-full code shows a message.
        Photon("OnPhotonJoinRoomFailed", (object)new object[] { (short)Definitions.kGameFullError, "Game full" });
        Assert.Equal(Definitions.kGameFullText, Message);
    }

    [Fact]
    public void DropByPhotonResetsSessionToMainMenu()
    {
        Online("Bob");
        Run(NM + "StartingGame", "wait 0.2");
        PlayerController player = Game.player;

        // Called on PhotonNetwork directly, not through NetworkManager, the disconnect ends play
        // and returns to the menu, unlike the NetworkManager Disconnect in the earlier test.
        PhotonNetwork.Disconnect();
        Run("wait 0.2");
        Assert.True(PhotonNetwork.offlineMode);
        Assert.False(Game.Playing);
        // A destroyed Unity object compares equal to null through its == operator while the
        // reference itself is still set, so Assert.Null would not pass here.
        Assert.True(player == null);
        Assert.True(Game.hud.menu.mainPanel.activeInHierarchy);
        Assert.False(Game.hud.inGame.activeSelf);
        Assert.Null(Game.trade.nodes[1].Owner);
        Assert.Empty(Engine.Errors);

        // The room made next is not marked started.
        Run(NM + "Multiplayer", "wait 0.2", NM + "FindGame", "wait 0.2");
        Assert.Equal(false, PhotonNetwork.room.customProperties["started"]);
    }

    [Theory]
    [InlineData("Invalid", 1)]
    [InlineData("Banned", 2)]
    public void AuthFailureShowsCheckConnectionAndStepsBackOnInvalid(string message, int session)
    {
        NewHero("Bob");
        Run(NM + "Multiplayer", "wait 0.2", NM + "OnCustomAuthenticationFailed " + message, "wait 0.2");
        // Invalid steps the saved session count back from 2 to 1, while Banned leaves it at 2;
        // both show the check-connection text and go offline.
        Assert.Equal(session, ES2.Load<int>(Tag("session")));
        Assert.Equal(Definitions.kCheckConnectionText, Message);
        Assert.False(Game.hud.loading.activeSelf);
        Assert.True(PhotonNetwork.offlineMode);
    }

    [Fact]
    public void SecondPlayerJoinsAndLeaves()
    {
        Online("Bob");
        // The friend is stored as "Old", and the joining player's name then replaces that
        // nickname.
        Game.friends.AddFriend("C2_2", "Old", true);
        // A non-local player with id 2, given the same zone, -1, as the local player.
        var dee = new PhotonPlayer(false, 2) { name = "Dee", userId = "C2_2" };
        dee.customProperties["zone"] = -1;
        dee.customProperties["dead"] = 0;
        Photon("OnPhotonPlayerConnected", dee);
        Run("wait 1.1");
        Assert.Equal("Bob\nDee\n", Text("PlayersText"));
        Assert.Equal("Dee has joined the game.", Message);
        Assert.Equal("Dee", Game.friends.Nickname("C2_2"));
        // PlayerListText lists only the other players, unlike PlayersText.
        Assert.Equal("Dee\n", Text("PlayerListText"));
        Assert.Equal("Dee", Node(1, "PlayerName"));

        Run(NM + "StartingGame", "wait 0.2");
        Assert.Contains("Hud/PlayerList/PlayerListText: \"Dee\n\"", Host.Screen());
        Photon("OnPhotonPlayerDisconnected", dee);
        Assert.Equal("Dee has left the game.", Message);
        Assert.Equal("Bob\n", Text("PlayersText"));
        // After the leave, the list of others is empty and node 1 has no owner.
        Assert.Equal("", Text("PlayerListText"));
        Assert.Null(Game.trade.nodes[1].Owner);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FriendsAreKeptRenamedRemovedSavedAndCleared()
    {
        NewHero("Bob");
        FriendsController f = Game.friends;
        // The empty id adds nothing, and a second add for C1_1 keeps the first nickname, Eve.
        f.AddFriend("");
        f.AddFriend("C1_1", "Eve");
        f.AddFriend("C1_1", "Zed");
        f.AddFriend("C2_2", "Fay");
        Assert.Equal(new[] { "C1_1", "C2_2" }, f.Friends());
        Assert.Equal("Eve", f.Nickname("C1_1"));
        Run("call FriendsController FriendsController.UpdateFriend C1_1 Eva", "call FriendsController FriendsController.RemoveFriend C2_2");

        // The rename and the removal both survive the restart.
        Relaunch();
        Assert.Equal(new[] { "C1_1" }, Game.friends.Friends());
        Assert.Equal("Eva", Game.friends.Nickname("C1_1"));

        // Clear only shows the prompt; the list stays until Yes, and the relaunch after Yes shows
        // it emptied.
        Run("call FriendsController FriendsController.Clear");
        Assert.Equal("Clear friends list?", Text("PromptText"));
        Assert.True(Game.friends.HasFriends());
        Run("call YesNoPrompt UI_YesNoPrompt.Yes");
        Relaunch();
        Assert.False(Game.friends.HasFriends());
    }

    [Fact]
    public void FindFriendsShowsListOrClearsIt()
    {
        NewHero("Bob");
        // Opened before connecting, the friends panel shows an empty list.
        Run(NM + "FindFriends");
        Assert.True(Game.hud.menu.friendsPanel.activeSelf);
        Assert.Equal("", Text("FriendsText"));

        Run(NM + "Multiplayer", "wait 0.2");
        Game.friends.AddFriend("C1_1", "Eve", true);
        Game.friends.AddFriend("C2_2");
        Run(NM + "FindFriends", "wait 0.1");
        // Each friend shows the nickname, or the id when none was given, followed by its status.
        Assert.Equal("Eve - Offline\nC2_2 - Offline\n", Text("FriendsText"));

        Run("call FriendsController FriendsController.Clear", "call YesNoPrompt UI_YesNoPrompt.Yes");
        Assert.Equal("", Text("FriendsText"));

        // Adding or removing a friend while the panel is open updates its list within 0.1 seconds.
        Game.friends.AddFriend("C3_3", "Kai");
        Run("wait 0.1");
        Assert.Equal("Kai - Offline\n", Text("FriendsText"));
        Run("call FriendsController FriendsController.RemoveFriend C3_3", "wait 0.1");
        Assert.Equal("", Text("FriendsText"));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Posts 5 Wood on the player's own trade node: the first Confirm with nothing highlighted does
    /// not post, the GoldenPickaxe is refused with the can't-sell text, and AddPrice 10 brings the
    /// Wood to the 15 the node later shows.
    /// </summary>
    static void PostWood()
    {
        EnterTown();
        Give("Wood", 5);
        Give("GoldenPickaxe", 1);
        Run("call Hud HudController.ShowTrade", "call Trade UI_Trade.Confirm", "call Inventory InventoryManager.DownSlot 1 false", "call Trade UI_Trade.Confirm");
        Assert.Equal(Definitions.kCantSellText, Message);
        Run("call Inventory InventoryManager.DownSlot 0 false", "call Trade UI_Trade.AddPrice 10", "call Trade UI_Trade.Confirm");
    }

    [Fact]
    public void TradePanelPostsStackOnOwnNodeThatComesBackAfterRestart()
    {
        PostWood();
        // A successful post closes the panel and takes the whole stack out of the inventory.
        Assert.False(Game.hud.trade.Active);
        Assert.False(Has("Wood"));
        Assert.Equal("15", Node(0, "Cost"));
        Assert.Equal("x 5", Node(0, "Qty"));

        // No EnterTown runs after this Relaunch, yet node 0 still shows the saved cost and the
        // Wood icon.
        Relaunch();
        Assert.Equal("15", Node(0, "Cost"));
        Assert.Equal("Wood", Part<SpriteRenderer>(0, "ItemIcon").sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InteractDoesNothingBehindUfoEvenAfterFreeWilly()
    {
        PostWood();
        Run("call GameController GameController.FreeWilly");
        // After FreeWilly, Hacker() reports false, yet Interact on the own node changes nothing:
        // the cost stays and the Wood is not returned.
        Assert.False(Game.Hacker());
        Game.myTradeNode.Interact(null);
        Run("wait 0.2");
        Assert.Equal("15", Node(0, "Cost"));
        Assert.False(Has("Wood"));
    }

    [Fact]
    public void BuyingFromAnotherPlayersNodeRunsThroughTheRpcs()
    {
        Online("Bob");
        Run(NM + "StartingGame", "wait 0.2");
        var dee = new PhotonPlayer(false, 2) { name = "Dee", userId = "C2_2" };
        // PlayerJoin gives Dee node 1, and FindAndLoad fills it with 5 Wood at a price of 15.
        Game.trade.PlayerJoin(dee);
        Game.trade.FindAndLoad(dee, Item("Wood").id, 15, 5);
        Assert.Equal("x 5", Node(1, "Qty"));
        PhotonView view = Host.Find("TradeNode1").GetComponent<PhotonView>();

        // The buyer's side: the owner's answer arrives with too few coins, then with enough.
        view.RPC("RpcCanSellItem", PhotonTargets.All);
        Assert.Equal(Definitions.kNotEnoughtCoins, Message);
        Give("Coin", 20);
        view.RPC("RpcCanSellItem", PhotonTargets.All);
        // 20 coins less the price of 15 leaves exactly 5, and node 1 is emptied.
        Assert.True(Has("Wood", 5));
        Assert.True(Has("Coin", 5));
        Assert.False(Has("Coin", 6));
        Assert.Equal("", Node(1, "Qty"));

        // The owner's side: a request for the own node turns its stack into the price in coins.
        Run("call Hud HudController.ShowTrade", "call Inventory InventoryManager.DownSlot 1 false", "call Trade UI_Trade.Confirm");
        Assert.Equal("x 5", Node(0, "Qty"));
        // Sent to the local player alone, with Dee as the requester; after the wait the node is
        // locked and shows 5 coins instead of the Wood.
        view.RPC("RpcRequestTradeNode", PhotonNetwork.player, dee);
        Run("wait 0.5");
        Assert.True(Game.myTradeNode.Locked);
        Assert.Equal("5", Node(0, "Cost"));
        Assert.Equal("Coin", Part<SpriteRenderer>(0, "ItemIcon").sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SaveToCloudSkipsFlaggedPlayersAndSlotRestoresTheSave()
    {
        EnterTown();
        // The test run starts already logged in to Google.
        Assert.True(Game.social.IsLoggedInGoogle());
        Give("Wood", 5);
        Give("Gem", 3);
        Give("Apple", 2);
        Run("set Inventory InventoryManager.hoveringOverStorageSlotIndex 0", "call Inventory InventoryManager.MoveItemToStorage 1",
            "call GameController GameController.Save");
        string cloud = Path.Combine(dir, "cloud", "cloudsave");
        // Before FreeWilly, Save writes no cloud copy.
        Assert.False(File.Exists(cloud));

        Run("call GameController GameController.FreeWilly", "call GameController GameController.Save", "call GameController GameController.Save");
        // After FreeWilly, the cloud slot holds the same bytes as the local c.es.
        Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "c.es")), File.ReadAllBytes(cloud));
        System.TimeSpan played = default;                 // each commit adds a second
        GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("cloudsave", default, default, (s, m) => played = m.TotalTimePlayed);
        Assert.Equal(System.TimeSpan.FromSeconds(2), played);

        Give("Stone", 3);
        // Changes made after the cloud copy: item id 10 loses 5, 2 gems are added, storage slot 0
        // is trashed and SaveNoSync writes locally; loading "cloudsave" then brings back 5 Wood, 3
        // gems and the Apple, and the Stone is gone.
        Run("call Inventory InventoryManager.RemoveItems 10 5", "call GoodsController GoodsController.AddGem 2",
            "set Inventory InventoryManager.hoveringOverSlotIndex -99", "call Inventory InventoryManager.IsTrashingItemFromStorage 0",
            "call GameController GameController.SaveNoSync", "call SocialController SocialController.LoadSaveFromUID cloudsave");
        Assert.True(Has("Wood", 5));
        Assert.False(Has("Stone"));
        Assert.Equal(3, Game.goods.Gems);
        Assert.Equal(Item("Apple"), Game.hud.storage.Items(0).asset);
        Assert.Empty(Engine.Errors);

        // An unknown uid opens an empty slot, whose 0 bytes replace the save: the next start is a new account's.
        Run("call SocialController SocialController.LoadSaveFromUID nosuchuid");
        Relaunch();
        EnterTown();
        Assert.False(Has("Wood"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LoadFromCloudAsksThenStopsOffAndroidAndPauseSaves()
    {
        EnterTown();
        Give("Wood", 5);
        // Pausing writes the inventory list under the pSlot0 tag, 5 Wood in its first entry.
        Run("pause on");
        Assert.Equal(5, ES2.LoadList<InventoryItem>(Tag("inventory_pSlot0"))[0].quantity);

        Run("call GameController GameController.FreeWilly", "pause on");
        // Once FreeWilly has run, pausing also writes the cloud file.
        Assert.True(File.Exists(Path.Combine(dir, "cloud", "cloudsave")));
        Give("Stone", 3);
        Run("call GameController GameController.SaveNoSync");
        byte[] local = File.ReadAllBytes(Path.Combine(dir, "c.es"));

        Run("call SocialController SocialController.LoadFromCloud");
        Assert.StartsWith("Load save from cloud?", Text("PromptText"));
        Run("call YesNoPrompt UI_YesNoPrompt.Yes");
        // Yes on the prompt does not load off Android: c.es keeps the bytes saved just before,
        // Stone included.
        Assert.Equal(local, File.ReadAllBytes(Path.Combine(dir, "c.es")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HighScoreOver500IsHackScoresAndAchievementsReport()
    {
        Run("call SocialController SocialController.PostHighScore 500", "call SocialController SocialController.PostAchievement first_tree");
        // A score of 500 is not flagged; only the later 501 makes PotentialHack true.
        Assert.False(Game.PotentialHack());
        Run("call SocialController SocialController.GetHighScores");
        // After GetHighScores the googleplay preference reads 1.
        Assert.Equal(1, PlayerPrefs.GetInt("googleplay"));
        Run("call SocialController SocialController.PostHighScore 501");
        Assert.True(Game.PotentialHack());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FacebookShareWithFailedUploadOrWithoutImageEnablesButtonAgain()
    {
        EnterTown();
        Run("call TakeScreenShot TakeScreenShot.ScreenIt", "wait 1");
        var button = Host.Find("ShareButton").GetComponent<UnityEngine.UI.Button>();
        Run("call SocialController SocialController.PostFacebook");   // the upload may fail at once: no check in between
        // Polls at most 200 times, each 50 ms of real time plus a 0.05 s game wait, about 10
        // seconds in all, until the share button is enabled again.
        for (int i = 0; i < 200 && !button.interactable; i++)
        {
            System.Threading.Thread.Sleep(50);
            Run("wait 0.05");
        }
        Assert.True(button.interactable);
        // The failed upload is recorded in analytics.log in the save folder.
        Assert.Contains("ImageUploadFail", Log);

        button.interactable = false;
        Run("call SocialController SocialController.PostFacebookWithoutImage");
        // Posting without an image enables the button again in the same call and logs FBPosted.
        Assert.True(button.interactable);
        Assert.Contains("FBPosted", Log);
        Assert.Empty(Engine.Errors);
    }
}
