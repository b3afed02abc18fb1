/*
 * Runs the Photon PUN connection for the game. It starts in offline mode, and Multiplayer switches
 * it online, builds custom authentication parameters and connects to the best cloud region. Photon
 * callbacks then take over: connecting to master joins the lobby, a failed random join creates a
 * room, and joining a room publishes the local player's custom properties and starts the game if
 * the room's "started" flag is already set. The player properties "zone" and "dead" are read back
 * when someone leaves to decide zone resets and game over, and Disconnect returns to offline mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkManager : Photon.PunBehaviour {

    public ObscuredBool useHackServer;
    public ObscuredString versionOverride;
    public ObscuredBool asia;
    /// <summary>
    /// These flags make Multiplayer append the ip and nickname-related parameters once per
    /// AuthenticationValues object; RestoreUIDUpdate clears them when it builds a new one.
    /// </summary>
    bool ipAdded = false;
    bool nicknameAdded = false;
    /// <summary>
    /// Set when the saved device id mismatches on SDK level below 23; it forces the ".50" version
    /// string in Multiplayer.
    /// </summary>
    bool overrideVersion = false;
    /// <summary>
    /// The local player's custom properties with their defaults, "zone" starting at -1. Other code
    /// unboxes "zone" and "dead" as int, so those values must stay int.
    /// </summary>
    Hashtable properties = new Hashtable();
    Hashtable roomProperties = new Hashtable();
    /// <summary>
    /// Lists "started" as a lobby-visible room property.
    /// </summary>
    string[] lobbyProperties;
    

    public List<PlayerController> players = new List<PlayerController>();


    /// <summary>
    /// One cached one-second wait, reused by every PlayerJoined coroutine.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(1f);

    private bool needSync = false;

    /// <summary>
    /// Static: true while an online master client is paused, and for four seconds after it resumes.
    /// </summary>
    public static bool resumeWipe = false;

    private Coroutine wipeClearRoutine;

    void Awake() {
        PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
        // Offline mode lets PhotonNetwork calls run without a server until Multiplayer turns it
        // off.
        PhotonNetwork.offlineMode = true;
        properties.Add("shield", 0);
        properties.Add("helm", 0);
        properties.Add("body", 0);
        properties.Add("weap", 0);
        properties.Add("race", 0);
        properties.Add("dead", 0);
        properties.Add("zone", -1);
        roomProperties.Add("started", false);
        lobbyProperties = new string[] {"started"};
        PhotonNetwork.AuthValues = new AuthenticationValues();
        PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
        // "c" is an MD5 of a fixed prefix plus the build version, so it changes with the build
        // version; "u" and "did" carry the user id and device id.
        PhotonNetwork.AuthValues.AddAuthParameter("c", Helpers.Md5Sum("CBCS2_"+Definitions.BuildVersion));
        PhotonNetwork.AuthValues.AddAuthParameter("u", GameController.instance.uid);
        PhotonNetwork.AuthValues.AddAuthParameter( "did", SystemInfo.deviceUniqueIdentifier );
    } 

    /// <summary>
    /// Builds new auth values with the current uid, which also drops any ip, nickname or other
    /// values added earlier; the next Multiplayer adds them again.
    /// </summary>
    public void RestoreUIDUpdate () {
        ipAdded = nicknameAdded = overrideVersion = false;
        PhotonNetwork.AuthValues = new AuthenticationValues ();
        PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
        PhotonNetwork.AuthValues.AddAuthParameter ( "c", Helpers.Md5Sum ( "CBCS2_" + Definitions.BuildVersion ) );
        PhotonNetwork.AuthValues.AddAuthParameter ( "u", GameController.instance.uid );
        PhotonNetwork.AuthValues.AddAuthParameter ( "did", SystemInfo.deviceUniqueIdentifier );
        GameController.instance.hud.menu.SetUID ( GameController.instance.uid );
        GameController.instance.hud.charInfo.SetUID();
    }

    public void AddPlayer ( PlayerController player ) {
        if ( !players.Contains ( player ) ) { 
            players.Add ( player );
        }
    }

    public void Singleplayer () {
        if ( PhotonNetwork.connected && !PhotonNetwork.offlineMode ) { 
            Disconnect ();
        }
        GameController.instance.StartGame ();
    } 

    //Main Menu goes here, its what occurs when play online is selectec
    public void Multiplayer () {
        // The loading overlay is hidden again by OnJoinedLobby, or by Disconnect and the failure
        // callbacks.
        GameController.instance.hud.loading.SetActive ( true );
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.player.name = GameController.instance.hero.nickname;
        properties[ "race" ] = GameController.instance.hero.race;
        PhotonNetwork.AuthValues.UserId = GameController.instance.uid;
        //we use the hash to send ip and nickname up, we could send any info up
        //that provides safe linking data between photon and our server. keep in mind, that http requests will only fire once.

		if(!ipAdded && ServerCheck.MYIP.Length > 0){
			// The ip is added only once it is known; while ServerCheck.MYIP is empty, a later call
			// tries again.
			ipAdded = true;
			PhotonNetwork.AuthValues.AddAuthParameter ( "ip", ServerCheck.MYIP );
		}

        if(!nicknameAdded){
            nicknameAdded = true;
            PhotonNetwork.AuthValues.AddAuthParameter("nn", GameController.instance.hero.nickname);

            // If the saved device id differs and the SDK level is below 23, "h" is "1" and
            // overrideVersion is set. Otherwise "h" is "1" only when FukNut or Hacker() is true.
            if(SystemInfo.deviceUniqueIdentifier != ES2.Load<string> ( Definitions.m_CharacterSavePath + "&tag=did" )) {
                if(Helpers.GetSDKLevel() < 23 ) {
                    //if their save data did doesn't match, and they are below android 6 attempt to set as a hacker, this can be overriden
                    //by a forced log in later, but it remains a nice cheat block.
                    PhotonNetwork.AuthValues.AddAuthParameter ( "h", "1" );
                    overrideVersion = true;
                }else{
                    PhotonNetwork.AuthValues.AddAuthParameter( "h", GameController.instance.FukNut || GameController.instance.Hacker () ? "1" : "0" );
                }
            }else{
                PhotonNetwork.AuthValues.AddAuthParameter( "h", GameController.instance.FukNut || GameController.instance.Hacker () ? "1" : "0" );
            }

			// The region defaults to "us" when none is stored, and a version suffix is appended:
			// "us" plus Definitions.VERSION, or "us.50" when either check is true.
			string bestServ = PlayerPrefs.GetString ( "PUNCloudBestRegion", "us" );
			bestServ += ( GameController.instance.Hacker () || GameController.instance.FukNut ? ".50" : Definitions.VERSION );
            PhotonNetwork.AuthValues.AddAuthParameter( "se", bestServ );
        }
        // Session counter read from the save, starting at 1 when none exists. It is sent as "ses",
        // then incremented and saved, so a saved 3 sends ses=3 and stores 4.
        int attempt = 1;
        if ( ES2.Exists ( Definitions.m_CharacterSavePath + "&tag=session" ) ) {
            attempt = ES2.Load<int> ( Definitions.m_CharacterSavePath + "&tag=session" );
        } 
        // An earlier attempt's count is replaced, so each request carries one.
        PhotonNetwork.AuthValues.AuthGetParameters = Regex.Replace ( PhotonNetwork.AuthValues.AuthGetParameters, "&ses=[^&]*", "" );
        PhotonNetwork.AuthValues.AddAuthParameter ( "ses", attempt.ToString() );
        //if we have a falure to send
        string vers = ( overrideVersion || GameController.instance.Hacker () || GameController.instance.FukNut ? ".50" : Definitions.VERSION );
        // If the connect call reports that it could not start, Reconnect is tried instead.
        if(!PhotonNetwork.ConnectToBestCloudServer ( vers )){
            PhotonNetwork.Reconnect();
        }

        // Runs whether or not the connection succeeds; only OnCustomAuthenticationFailed steps the
        // count back.
        attempt++;
        ES2.Save( attempt, Definitions.m_CharacterSavePath + "&tag=session" );
    }

    public override void OnCustomAuthenticationFailed(string debugMessage){
        int attempt = 0;
        if ( ES2.Exists ( Definitions.m_CharacterSavePath + "&tag=session" ) ) {
            attempt = ES2.Load<int> ( Definitions.m_CharacterSavePath + "&tag=session" );
            // Only an exact "Invalid" message undoes the increment from Multiplayer: after sending
            // ses=3 the save holds 4, and this restores 3 so the retry sends the same value.
            if ( debugMessage == ("Invalid")) {
                //hackers should be told they mistyped quick, set their count back and let them reconnect.
                attempt--;
                ES2.Save( attempt, Definitions.m_CharacterSavePath + "&tag=session" );
            }
        }
        MyAnalytics.LogFail("CustomAuthFail", "Fail");
        GameController.instance.hud.message.Show ( Definitions.kCheckConnectionText, true );
        GameController.instance.hud.loading.SetActive ( false );
        Disconnect();
    }

    public void DisconnectAndSync () {
        needSync = true;
        Disconnect ();
    }

    public void Disconnect () {
        GameController.instance.hud.loading.SetActive ( false );
        PhotonNetwork.Disconnect();
        PhotonNetwork.offlineMode = true;
    }

    public void CreatePrivateRoom () {
        RoomOptions options = new RoomOptions();
        // Same options as OnPhotonRandomJoinFailed, except the room is hidden unless
        // GameController.ALPHA is set. A null name lets the server assign one, which
        // JoinFriendGame can join by name.
        options.MaxPlayers = 4;
        options.CustomRoomProperties = roomProperties;
        options.CustomRoomPropertiesForLobby = lobbyProperties;
        // Publishing user ids lets each client read the others' userId, which the friends and host
        // portal calls use.
        options.PublishUserId = true;
        if ( !GameController.ALPHA ) {
            options.IsVisible = false;
        }
        PhotonNetwork.CreateRoom( null, options, null );
    }

    public override void OnConnectionFail ( DisconnectCause cause ) {
        // Saves only when a local player exists, that is, while a game is running.
        if ( GameController.instance.player != null ) {
            GameController.instance.Save();
        }
    }

    public void JoinFriendGame ( string room ) {    
        PhotonNetwork.JoinRoom( room );
    }

    public void FindGame () {
        // A max-player filter of 0 matches rooms of any size; a failed search lands in
        // OnPhotonRandomJoinFailed, which creates a room.
        PhotonNetwork.JoinRandomRoom( null, 0, MatchmakingMode.RandomMatching, null, null );
    }

    void OnJoinedLobby () {
        GameController.instance.hud.loading.SetActive ( false );
    }

    public void FindFriends () {
        // With no friends, the list is shown empty at once; otherwise the results arrive in
        // OnUpdatedFriendList.
        if ( GameController.instance.friends.HasFriends() ) {
            PhotonNetwork.FindFriends( GameController.instance.friends.Friends() );
        }else {
            GameController.instance.hud.menu.ShowFriendsList( null );
        }
    }

    public override void OnUpdatedFriendList () {
        GameController.instance.hud.menu.ShowFriendsList( PhotonNetwork.Friends );
    }

    public override void OnFailedToConnectToPhoton (DisconnectCause cause) {
        GameController.instance.hud.message.Show ( Definitions.kCheckConnectionText, true );
        GameController.instance.hud.loading.SetActive ( false );
        Disconnect ();
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
        // Only the room-full error code shows a message; other failures are ignored here.
        if ( System.Convert.ToInt32 ( codeAndMsg[0] ) == Definitions.kGameFullError ) {
            GameController.instance.hud.message.Show ( Definitions.kGameFullText, true );
        }
    }

    void OnConnectedToMaster () {
        // Guarded so the lobby is joined only when online.
        if ( !PhotonNetwork.offlineMode ) {
            PhotonNetwork.JoinLobby();
        }
    }

    void OnJoinedRoom () {
        GameController.instance.hud.menu.HideFriendsListButton();
        PhotonNetwork.player.SetCustomProperties(properties);
      
        // A non-master client fills the menu and friends list with every player in the room,
        // itself included; the master client adds only itself to the menu and trade.
        if(!PhotonNetwork.isMasterClient){
            for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
                GameController.instance.hud.menu.PlayerJoin ( PhotonNetwork.playerList[i] );
                GameController.instance.friends.UpdateFriend ( PhotonNetwork.playerList [i].userId, PhotonNetwork.playerList[i].name );
            }
        }else{
            GameController.instance.hud.menu.PlayerJoin ( PhotonNetwork.player );
            GameController.instance.trade.PlayerJoin(PhotonNetwork.player);
        }
        // Other players go into the in-game list and trade in both cases.
        for ( int i = 0; i < PhotonNetwork.otherPlayers.Length; i++ ) {
            GameController.instance.hud.playerList.PlayerJoin ( PhotonNetwork.otherPlayers[i] );
            GameController.instance.trade.PlayerJoin(PhotonNetwork.otherPlayers[i]);
        }
        //we only do this on join room, cause at this point we know for sure if the game was started before or not yet
        if ( (bool) PhotonNetwork.room.customProperties["started"] ) {
            // A room that has already started puts the joiner straight into the game and checks
            // the host's portal.
            GameController.instance.StartGame();
            GameController.instance.town.hostPortal.CheckHostForPortal();
        }
        GameController.instance.server.GetTime(PhotonNetwork.player);
    }

    void OnPhotonPlayerConnected ( PhotonPlayer newPlayer ) {
        StartCoroutine(PlayerJoined(newPlayer));
    }

    IEnumerator PlayerJoined(PhotonPlayer player){
        // All join handling waits for the cached one-second delay; "%s" in the translated text is
        // replaced by the player's name.
        yield return wait;
        GameController.instance.hud.menu.PlayerJoin ( player );
        GameController.instance.hud.message.Show ( GameController.instance.lang.Translate(Definitions.kJoinedText).Replace ( "%s", player.name ), true );
        GameController.instance.friends.UpdateFriend(player.userId, player.name);
        GameController.instance.hud.playerList.PlayerJoin(player);
        GameController.instance.trade.PlayerJoin(player);
    }

    public void StartingGame () {
        // Setting "started" on the room makes later joiners start the game in OnJoinedRoom.
        roomProperties["started"] = true;
        PhotonNetwork.room.SetCustomProperties ( roomProperties );
        GameController.instance.server.StartingGame();
    }

    void OnLeftRoom () {
        GameController.instance.hud.menu.Connected ( false );
    }

    void OnPhotonRandomJoinFailed() {
        // Creates a new room when no random match was found. Unlike CreatePrivateRoom, it leaves
        // IsVisible at its default, so the room stays open to random matching.
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = 4;
        options.CustomRoomProperties = roomProperties;
        options.CustomRoomPropertiesForLobby = lobbyProperties;
        options.PublishUserId = true;
        PhotonNetwork.CreateRoom(null, options, null);

    }

    void OnDisconnectedFromPhoton () {
        // Always clears players and the started flag; the return to the menu and the full Reset
        // run only if offline mode was not already on.
        players.Clear();
        roomProperties["started"] = false;
        if ( !PhotonNetwork.offlineMode ) {
            PhotonNetwork.offlineMode = true;
            GameController.instance.hud.menu.MainMenu ();
            GameController.instance.hud.playerList.ClearList();
            needSync = false;
            GameController.instance.Reset();
        }
    }

    void OnPhotonPlayerDisconnected ( PhotonPlayer otherPlayer ) {
        // Handles a leaver in a fixed order: message and menu update, removal from players,
        // game-over check, then indicator and list cleanup, and finally the master's zone reset.
        GameController.instance.hud.message.Show ( GameController.instance.lang.Translate(Definitions.kLeftText).Replace ( "%s", otherPlayer.name ), true );
        GameController.instance.hud.menu.Disconnected ( otherPlayer.userId );
        players.Remove ( otherPlayer.TagObject as PlayerController );

        bool started = GameController.instance.player != null;
        HandleDisconnectGameover(started);

        if(started){   
            GameController.instance.hud.playerIndicator.Remove(otherPlayer);
        }
        if ( !otherPlayer.isLocal ) { 
            GameController.instance.hud.playerList.PlayerLeft ( otherPlayer );
            GameController.instance.trade.PlayerLeft(otherPlayer);
        }
        AssignNewMasterAndAttemptReset(otherPlayer);
    }

    private void AssignNewMasterAndAttemptReset(PhotonPlayer otherPlayer)
    {
        //we dont handle no player cases
        if(GameController.instance.player == null) return;

        // Only the master client decides zone resets. It reads the leaver's "zone" property and
        // resets that zone when no remaining player has the same value; a leaver in 2 with others
        // in 0 and 3 gives ResetZone(2).
        if(PhotonNetwork.player.isMasterClient){
            //see if our last person left our zone that was active, reset all things in that zone
            //the new master client should be aware of how many of his own are active and can pop
            //out any monsters from the updates he gets
            int zone = (int) otherPlayer.customProperties["zone"];
            bool reset = true;
            for(int i=0;i<PhotonNetwork.playerList.Length; i++){
                if((int)PhotonNetwork.playerList[i].customProperties["zone"] == zone){
                    reset = false;
                    break;
                }
            }
            if(reset){
                GameController.instance.server.ResetZone(zone);
            }
        }
        // Runs on every client that has a local player, master or not.
        GameController.instance.town.hostPortal.ClearOldHostPortal(otherPlayer.userId);
    }

    private void HandleDisconnectGameover(bool started)
    {
        // When alone in the room, the game ends only if the local player is dead. With more
        // players, the RPC goes to all only when every listed player's "dead" property is nonzero.
        if(started && PhotonNetwork.playerList.Length == 1 && GameController.instance.player.dead){
            GameController.instance.player.RPCGameOver();
        }else if(started && PhotonNetwork.playerList.Length > 1){ //if we are in multiplayer and everyone but us is dead, and we are dead, end multi
            bool over = true;
            for(int i=0; i<PhotonNetwork.playerList.Length; i++){
                if((int)PhotonNetwork.playerList[i].customProperties["dead"] == 0){
                    over = false;
                    break;
                }
            }
            if(over ){
                GameController.instance.player.PhotonView.RPC("RPCGameOver", PhotonTargets.All);
            }
        }
    }

    public override void OnMasterClientSwitched ( PhotonPlayer newMasterClient ) {
        // Only the client that became master restarts enemies across all zones.
        if ( PhotonNetwork.isMasterClient ) {
            //if we have another master here, regenerate the enemies
            GameController.instance.map.RestartEnemies ();
        }
    }

    public override void OnPhotonPlayerPropertiesChanged ( object[] playerAndUpdatedProps ) {
        // Skipped when fewer than two players are tracked; otherwise the changed player's
        // PlayerController, held in TagObject, redraws all four equipment sprites.
        if ( players.Count > 1 ) {
            PhotonPlayer p = playerAndUpdatedProps[0] as PhotonPlayer;
            PlayerController player = (PlayerController) p.TagObject;
            if ( player != null ) {
                player.UpdateArmorSprite();
                player.UpdateHelmSprite();
                player.UpdateWeaponSprite();
                player.UpdateShieldSprite();
            }
        }
    }

    public PlayerController FindPlayer ( int id ) {
        // Linear search by Photon actor ID; it returns null when no player matches or when the
        // match's TagObject is null.
        for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) { 
            if ( PhotonNetwork.playerList[i].ID == id ) {
                return (PlayerController) PhotonNetwork.playerList[i].TagObject;
            }
        }
        return null;
    }


    private void OnApplicationPause(bool pause)
    {
        // Only an online master client sets the flag on pause and starts the clear timer on
        // resume.
        if(pause){
            //stop it
            if(!PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient){
                resumeWipe = true;
            }
        }else{
            if(!PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient){
                // Stops an earlier timer so only the latest resume counts: resuming at 0s and
                // again at 2s clears the flag at 6s, not 4s.
                if(wipeClearRoutine != null) StopCoroutine(wipeClearRoutine);
                wipeClearRoutine = StartCoroutine(_WipeClear());
            }            
        }
    }
    
    private IEnumerator _WipeClear(){
        yield return new WaitForSeconds(4f);
        resumeWipe = false;
    }
    
}
