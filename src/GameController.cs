using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.CrashLog;

/// <summary>
/// Holds references to the other controllers and tracks whether the game is in the menu or playing.
/// It also keeps a set of flags in ES2 storage, keyed by tags on the character save path. Awake
/// runs Setup before Start, so the player id, flags and signature check are in place before Start
/// reads them.
/// </summary>
public class GameController : MonoBehaviour
{
    // Singleton instance
    private static GameController _instance = null;

    /// <summary>
    /// Singleton access.
    /// </summary>
    public static GameController instance
    {
        get
        {
            // This is a lazy lookup. When Awake has not yet set the field, the scene is searched
            // for a GameController and the result is cached, so later calls skip the search.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<GameController>();

                //Tell unity not to destroy this object when loading a new scene
                if (_instance.dontDestoryOnLoad)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Read only when the instance is first registered, either in Awake or in the getter, so
    /// changing it afterwards has no effect on that instance.
    /// </summary>
    public bool dontDestoryOnLoad = false;

    public enum GameState { Playing, Menu };

    public static bool ALPHA = false;
    /// <summary>
    /// The ObscuredBool keeps the value obscured in memory. Setup sets it when the confirmhack tag
    /// exists, and FreeWilly clears it.
    /// </summary>
    public static ObscuredBool fingHacker;
    /// <summary>
    /// Setup sets this when the signature hash differs from the expected value or the ufo tag is
    /// already saved. Setup then saves the tag, so the flag persists across launches.
    /// </summary>
    public static ObscuredBool ufo;
    /// <summary>
    /// Reads ufo as a plain bool through ObscuredBool's implicit conversion.
    /// </summary>
    public static bool UFO { get { return ufo; } }

    // components
    public ItemAsset coinCurrency;
    public ItemAsset survivalCurrency;
    public PlayerController player;
    public SoundController sound;
    public HudController hud;
    public DropManager dropManager;
    public ItemAssetList itemList;
    public UnitsAssetList unitsList;
    public UndiscardableItemAssetList undiscardlist;
    public Map map;
    public NetworkManager networkManager;
    public GameObject playerPrefab;
    public LanguageController lang;
    public TakeScreenShot screenshot;
    public TimeController time;
    public TownController town;
    public ServerController server;
    public BackgroundController background;
    public GoodsController goods;
    public TrapsAssetList traps;
    public PPPP pppp;
    public FriendsController friends;
    public AdPromoController adPromo;
    public TutorialController tutorial;
    public SurvivalWeather suvivalWeather;
    public SocialController social;
    public TradeNode myTradeNode;
    public TradeController trade;

    // private vars
    GameState currentState;

    //multiplayer
    public Character hero;
    /// <summary>
    /// Suffix of the cload_ key, so each slot has its own saved zone; for example, slot 2 uses
    /// cload_2.
    /// </summary>
    public int playerSlot = 0;
    public string uid;
    /// <summary>
    /// True only when GeneratePlayerID created a new id during this launch. StartGame sets it back
    /// to false once a game has started.
    /// </summary>
    public static bool newAcc = false;
    /// <summary>
    /// Set at the start of InitThePlayer and reset to false on each failure path that method
    /// checks.
    /// </summary>
    public bool charInited = false;

    void Awake()
    {
        // only one instance
        if (_instance == null)
        {
            Setup();
            _instance = this;

            //Tell unity not to destroy this object when loading a new scene
            if (dontDestoryOnLoad)
            {
                DontDestroyOnLoad(this);
            }
        }
        else
        {
            // The instance getter may have registered this same object before its Awake ran. This
            // check keeps that object and destroys only a different duplicate.
            if (this != _instance)
            {
                // Destroys the duplicate's whole GameObject, including any other components on it.
                Destroy(this.gameObject);
            }
        }
    }

    void Update()
    {
        // On Android the back button is reported as Escape, so it also opens the quit prompt.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            hud.ShowQuit();
        }
    }

    /// <summary>
    /// Runs once, from Awake of the first instance. The player id is generated here, so uid is
    /// ready before Start starts the upload.
    /// </summary>
    void Setup()
    {
        // For performance
        Application.targetFrameRate = 30;

        // defaults
        currentState = GameState.Menu;

        // Stopping logs
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            // In the macOS editor only analytics logging is turned off and Debug output stays on.
            // On every other platform the Unity logger is disabled instead.
            MyAnalytics.logging = false;
        }
        else
        {
            Debug.logger.logEnabled = false;
        }

        CrashReporting.Init("YOUR_CRASHLOG_PROJECT_ID", Definitions.BuildVersion, string.Empty);

        GeneratePlayerID();

        // The confirmhack tag persists between launches until FreeWilly deletes it, so it sets
        // fingHacker again at each start.
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=confirmhack"))
        {
            fingHacker = true;
        }

        // The device identifier is stored only the first time. Later launches keep that first
        // value.
        if (!ES2.Exists(Definitions.m_CharacterSavePath + "&tag=did"))
        {
            ES2.Save(SystemInfo.deviceUniqueIdentifier, Definitions.m_CharacterSavePath + "&tag=did");
        }

        if (fingHacker)
        {
            // The coroutine loops for the lifetime of this object, so it must be started once
            // only.
            StartCoroutine(YouFuckingIdiot());
        }

        // Any exception inside GetSignatureHash yields 0. Since 0 differs from the expected value,
        // ufo is set in that case as well.
        int code = GetSignatureHash();

        // The saved ufo tag makes the result sticky: once any launch sets it, every later launch
        // sets ufo regardless of the hash.
        if (code != -1934364776 || ES2.Exists(Definitions.m_CharacterSavePath + "&tag=ufo"))
        {
            ufo = true;
            ES2.Save(true, Definitions.m_CharacterSavePath + "&tag=ufo");
        }
    }

    // Use this for initialization
    void Start()
    {
        // Start runs after Awake has run on every active object in the scene, so itemList, hud and
        // goods have done their own Awake by now.
        MyAnalytics.LogSuccess(Application.bundleIdentifier);

        // When the item with this id has a gem price of zero, the fuknut tag is saved. FukNut
        // reads it back and FreeWilly removes it.
        if (itemList.Item(-199992).gemPrice == 0)
        {
            ES2.Save(true, Definitions.m_CharacterSavePath + "&tag=fuknut");
        }

        CheckYouMFER();
        SaveTest();
    }

    #region Player
    /// <summary>
    /// An id is generated once and reused afterwards. Creating a new id also records the firstgame
    /// timestamp that HowOldAreYou measures from.
    /// </summary>
    void GeneratePlayerID()
    {
        if (!ES2.Exists(Definitions.m_CharacterSavePath + "&tag=_userid"))
        {
            newAcc = true;

            System.DateTime now = System.DateTime.Now;       //get today date and time                   

            int y = now.Year - 2000;                         //eg 2012=12

            // The fields are not zero-padded. With y=12, month 3, day 5, hour 9, minute 7, random
            // parts 42 and 7, and second 41, the id is C12359742_741. The first random part is
            // 1–999 and the second 0–999.
            uid = "C" + y.ToString();
            uid += now.Month.ToString();
            uid += now.Day.ToString();
            uid += now.Hour.ToString();
            uid += now.Minute.ToString();
            uid += Random.Range(1, 1000);
            uid += "_" + Random.Range(0, 1000);
            uid += now.Second.ToString();

            ES2.Save(uid, Definitions.m_CharacterSavePath + "&tag=_userid");
            // Stored as an int; HowOldAreYou treats this value as seconds.
            ES2.Save((int)Helpers.GetTimeStamp(), Definitions.m_CharacterSavePath + "&tag=firstgame");
        }
        else
        {
            newAcc = false;

            uid = ES2.Load<string>(Definitions.m_CharacterSavePath + "&tag=_userid");
        }
    }

    public double HowOldAreYou()
    {
        // Age in days since the first game: the timestamp difference divided by 86400. For
        // example, 259200 seconds gives 3.0, which is not above the 3.0 threshold in CheckYouMFER.
        return ((Helpers.GetTimeStamp() - ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=firstgame")) / 86400.0d);
    }
    #endregion

    public bool Playing { get { return (currentState == GameState.Playing); } }

    public void Quit()
    {
        if (player != null)
        {
            // Saves locally without a cloud upload and only when a player exists. The sync flag
            // set next makes NeedSync report a pending sync on the next launch.
            DoSave(false);
        }

        RequireSync(true);

        Application.Quit();
    }

    /// <summary>
    /// The existence of the sy.es file is the whole sync state: true creates it and false deletes
    /// it.
    /// </summary>
    public void RequireSync(bool req)
    {
        if (req)
        {
            ES2.Save(true, "sy.es");
        }
        else
        {
            ES2.Delete("sy.es");
        }
    }

    public bool NeedSync { get { return ES2.Exists("sy.es"); } }

    public void Menu()
    {
        currentState = GameState.Menu;
    }

    void CheckYouMFER()
    {
        if (Definitions.FakeFuck())
        {
            goods.ManWTF();
        }

        // Applies only to players not already flagged and older than three days. For example, a
        // player four days in with 4500 gems in goods exceeds the 4000 limit, so the event is
        // logged and goods.ManWTF runs.
        if (!fingHacker)
        {
            const double threshold = 3.0d;

            if (HowOldAreYou() > threshold)
            {
                if (int.Parse(hud.uiGems.inGameGemCount.text) > 5000 || goods.Gems > 4000)
                {
                    MyAnalytics.LogWTF(instance.uid, "CheckYouMFER");

                    goods.ManWTF();
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        // Disconnects only in online mode, since offline play has no network session.
        if (!PhotonNetwork.offlineMode)
        {
            networkManager.Disconnect();
        }
    }

    public void Restart()
    {
        // Reloads the scene at build index 0. This discards scene objects except those kept with
        // DontDestroyOnLoad.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    public void Reset()
    {
        // Setting the state back to Menu first makes Playing false, so StartGame can run again
        // after the reset. The pet is unsummoned before the player object is destroyed.
        Menu();

        if (player != null)
        {
            player.UnsummonPet(0, true);
            Destroy(player.gameObject);
        }

        hud.deathCountDown.EndCountDown();
        hud.ShowDisconnectButton(false);
        map.Reset();
        time.Reset();
        background.Reset();
        hud.status.Reset();
        hud.playerIndicator.Reset();
        town.Reset();
        hud.friendRequest.Clear();
        hud.playerList.Hide();
        NetworkManager.resumeWipe = false;
        trade.Clear();
    }

    public void LoadLastSave()
    {
        player.ReloadEquipmentFromSave();
    }

    // Create save file, but don't store in cloud
    public void SaveNoSync()
    {
        DoSave(false);
    }

    // Create save file and send to cloud 
    public void Save()
    {
        DoSave(true);
    }

    /// <summary>
    /// Both save paths do nothing when there is no player. The cloud upload happens only after the
    /// local inventory save.
    /// </summary>
    void DoSave(bool cloud = true)
    {
        if (player != null)
        {
            hud.inventory.Save();

            if (cloud)
            {
                social.SaveToCloud();
            }
        }
    }

    #region Stores
    /// <summary>
    /// Uses the same per-platform store branches as UpdateNow; only the analytics label differs.
    /// </summary>
    public void Rate()
    {
        // links
        sound.PlayClick();

        MyAnalytics.LogClick("Rate", "Click");

        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://itunes.apple.com/app/idYOUR_APP_ID?mt=8");
        }
        else
        {
            Application.OpenURL("ms-windows-store://pdp/?ProductId=YOUR_PRODUCT_ID");
        }
    }

    public void UpdateNow()
    {
        // links
        sound.PlayClick();

        MyAnalytics.LogClick("UpdateVersionCheck", "Click");

        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://itunes.apple.com/app/idYOUR_APP_ID?mt=8");
        }
        else
        {
            Application.OpenURL("ms-windows-store://pdp/?ProductId=YOUR_PRODUCT_ID");
        }
    }
    #endregion

    public void SaveZone(int zoneid)
    {
        ES2.Save(zoneid, "cload_" + playerSlot);
    }

    public void DeleteZoneSave()
    {
        ES2.Delete("cload_" + playerSlot);
    }

    /// <summary>
    /// Returns -1 when the current slot has no saved zone. InitTheZone treats -1 as starting in
    /// town.
    /// </summary>
    public int CheckSavedZone()
    {
        return (ES2.Exists("cload_" + playerSlot)) ?
            ES2.Load<int>("cload_" + playerSlot) : -1;
    }

    /// <summary>
    /// A saved zone is used only offline; online games start in town.
    /// </summary>
    void InitTheZone()
    {
        if (PhotonNetwork.offlineMode)
        {
            int save = CheckSavedZone();

            if (save != -1)
            {
                map.Zone(save).Init(true);
            }
            else
            {
                town.Init(true);
            }
        }
        else
        {
            town.Init(true);
        }
    }

    /// <summary>
    /// Combines online or offline with the Hacker result, which gives four possible analytics
    /// labels.
    /// </summary>
    void LogTheGame()
    {
        if (PhotonNetwork.offlineMode)
        {
            if (Hacker())
            {
                MyAnalytics.LogClick("hacker_offline", "Game");
            }
            else
            {
                MyAnalytics.LogClick("offline", "Game");
            }
        }
        else
        {
            if (Hacker())
            {
                MyAnalytics.LogClick("hacker_online", "Game");
            }
            else
            {
                MyAnalytics.LogClick("online", "Game");
            }
        }
    }

    void InitThePlayer()
    {
        charInited = true;

        GameObject newPlayer = null;
   
        // Offline play instantiates the prefab locally. Online play uses Photon's network
        // instantiate with the resource name "Player", at the same town entry point, in group 0.
        if (PhotonNetwork.offlineMode)
        {
            try
            {
                newPlayer = Instantiate(playerPrefab, town.entry.position, Quaternion.identity);
            }
            catch (MissingReferenceException)
            {
                charInited = false;
                throw new MissingReferenceException("Player failed to init");
            }

            if (newPlayer == null)
            {
                charInited = false;
                throw new MissingReferenceException("single player null " + playerPrefab);
            }
        }
        else
        {
            newPlayer = PhotonNetwork.Instantiate("Player", town.entry.position, Quaternion.identity, 0);

            if (newPlayer == null)
            {
                charInited = false;
                throw new MissingReferenceException("multi player null");
            }
        }

        // hero must be set before StartGame, because its race selects the race asset passed to
        // InitCharacter.
        if (hero == null)
        {
            charInited = false;
            throw new MissingReferenceException("hero null");
        }

        player = newPlayer.GetComponent<PlayerController>();
        player.InitCharacter(hud.characterCreate.RaceAssetAtIndex(hero.race));
    }

    /// <summary>
    /// The !Playing guard makes repeated calls during a game do nothing. The zone is initialised
    /// first, the state is set, then the HUD starts, and then the player spawns at town.entry.
    /// </summary>
    public void StartGame()
    {
        if (!Playing)
        {
            InitTheZone();

            currentState = GameState.Playing;

            hud.StartGame();

            InitThePlayer();

            LogTheGame();

            sound.PlaySfx(Sfx.bossEnd);

            newAcc = false;
        }
    }

    public bool FukNut { get { return ES2.Exists(Definitions.m_CharacterSavePath + "&tag=fuknut"); } }

    public void Suicide()
    {
        sound.PlayClick();

        // The prompt appears only when the map reports a current zone; -1 means there is none. Its
        // yes action is player.Suicide.
        if (map.myCurrentZone != -1)
        {
            hud.yesNoPrompt.ShowPrompt(GameController.instance.lang.Translate("Suicide?"), player.Suicide, GameController.instance.lang.Translate("Yes"), null, GameController.instance.lang.Translate("No"));
        }
    }

    /// <summary>
    /// Clears the in-memory flag and the confirmhack and fuknut tags. The ufo, invfk, hakfk and
    /// hacker tags, and the h.es file, are left in place.
    /// </summary>
    public void FreeWilly()
    {
        fingHacker = false;
        ES2.Delete(Definitions.m_CharacterSavePath + "&tag=confirmhack");
        ES2.Delete(Definitions.m_CharacterSavePath + "&tag=fuknut");
    }

    public void InventoryFucker()
    {
        ES2.Save(true, Definitions.m_CharacterSavePath + "&tag=invfk");
    }

    public bool IsInventoryFucker()
    {
        return ES2.Exists(Definitions.m_CharacterSavePath + "&tag=invfk");
    }

    public void Hack()
    {
        // h.es is the file PotentialHack checks. It also marks the player for Hacker unless p.es
        // exists.
        ES2.Save(true, "h.es");
        ES2.Save(true, Definitions.m_CharacterSavePath + "&tag=hakfk");

        MyAnalytics.LogWTF(instance.uid, "ScoreHacker");
    }

    public void BackToTown()
    {
        Save();

        player.TeleportToTown();
    }

    public void PotentialPurchaseHack()
    {
        ES2.Save(true, "pp.es");
    }

    public bool Hacker()
    {
        // True when any of three sources flags the player: fingHacker, PotentialHack, or the saved
        // hacker tag.
        if (fingHacker || PotentialHack() || ES2.Exists(Definitions.m_CharacterSavePath + "&tag=hacker"))
        {
            return true;
        }

        return false;
    }

    public bool PotentialHack()
    {
        bool hackFlag = ES2.Exists("h.es");
        bool paymentFlag = ES2.Exists("p.es");

        // p.es takes precedence: when it exists, the result is false even if h.es is present.
        if (paymentFlag)
            return false;

        if (hackFlag)
            return true;

        return false;
    }

    public void SaveTest()
    {
        // The dds key defaults to 1 when it has never been set, so the upload runs unless dds
        // holds another value.
        if (PlayerPrefs.GetInt("dds", 1) == 1)
        {
            StartCoroutine(ES2SaveToPHP());
        }
    }

    IEnumerator ES2SaveToPHP()
    {
        // specify URL for the script
        string myURL = "https://saves.example/app/upload.php";

        // create ES2Web object, specify URL
        ES2Web web = new ES2Web(myURL);

        // specify settings used to save/load
        web.settings.encrypt = true;
        web.settings.webPassword = "YOUR_WEB_PASSWORD";
        web.settings.webUsername = "YOUR_WEB_USERNAME";
        // Using uid as both filename and tag stores each player's upload under their own id. uid
        // must already be set by GeneratePlayerID.
        web.settings.webFilename = instance.uid;
        web.settings.tag = instance.uid;

        // load raw save file
        byte[] data = ES2.LoadRaw(Definitions.m_CharacterSavePath);

        // upload raw save file to website
        yield return StartCoroutine(web.UploadRaw(data));
    }

    IEnumerator YouFuckingIdiot()
    {
        // The first wait is 900 seconds. After each round the next wait is a random 180–899
        // seconds, because the int Range excludes its maximum. Online, the game is saved locally
        // and disconnected before the ad is shown.
        int interval = 900;
        
        while (true)
        {
            yield return new WaitForSeconds(interval);

            if (!PhotonNetwork.offlineMode)
            {
                SaveNoSync();
                networkManager.Disconnect();
            }

            AdManager.instance.ShowAdWithCallback(null);

            interval = UnityEngine.Random.Range(180, 900);
        }
    }

    /// <summary>
    /// Reads the hash code of the first signing signature through Android Java calls. It returns 0
    /// when there are no signatures or any call throws. The using blocks dispose each Java
    /// reference.
    /// </summary>
    public static int GetSignatureHash()
    {
        try
        {
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = up.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject pm = activity.Call<AndroidJavaObject>("getPackageManager"))
                    {
                        string packageName = activity.Call<string>("getPackageName");
                        int GET_SIGNATURES = pm.GetStatic<int>("GET_SIGNATURES");
                        using (AndroidJavaObject packageInfo = pm.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_SIGNATURES))
                        {
                            AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
                            if (signatures != null && signatures.Length > 0)
                            {
                                int hash = signatures[0].Call<int>("hashCode");
                                return hash;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
            return 0;
        }

        return 0;
    }
}
