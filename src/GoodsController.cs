/*
 * Tracks the player's gem count, keeping it in the anti-cheat library's Obscured types while in
 * memory and in an Easy Save file on disk. Awake sets the crypto keys and loads the count, and
 * Start turns on the cheat detectors and shows the count on the HUD. Every gem change goes through
 * AddGem or RemoveGems, which save at once and refresh the HUD. Any detector hit, an out-of-range
 * saved count, or a call to ManWTF sets the shared GameController.fingHacker flag and writes a
 * confirmhack tag to the character save.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

public class GoodsController : MonoBehaviour { 

    ObscuredInt gems = 0;

    ObscuredInt[] fukers;

    ObscuredFloat[] fukersdot;

    ObscuredInt fuk = (ObscuredInt) 99;
    ObscuredInt fukfuk = (ObscuredInt) 99999;
    ObscuredInt fukfuks = (ObscuredInt) 9999;
    ObscuredInt fukfukss = (ObscuredInt) 999;

    ObscuredInt fukfukfuk = (ObscuredInt) 1;
    ObscuredInt fukfukfuk2 = (ObscuredInt) 2;
    ObscuredInt fukfukfuk3 = (ObscuredInt) 3;
    ObscuredInt fukfukfuk4 = (ObscuredInt) 4;
    ObscuredInt fukfukfuk5 = (ObscuredInt) 5;
    ObscuredInt fukfukfuk6 = (ObscuredInt) 6;
    ObscuredInt fukfukfuk7 = (ObscuredInt) 7;
    ObscuredInt fukfukfuk8 = (ObscuredInt) 8;
    ObscuredInt fukfukfuk9 = (ObscuredInt) 9;
    ObscuredInt fukfukfuk10 = (ObscuredInt) 10;
    ObscuredInt fukfukfuk11 = (ObscuredInt) 11;
    ObscuredInt fukfukfuk12 = (ObscuredInt) 12;
    ObscuredInt fukfukfuk13 = (ObscuredInt) 13;
    ObscuredInt fukfukfuk14 = (ObscuredInt) 14;
    ObscuredInt fukfukfuk15 = (ObscuredInt) 15;
    ObscuredInt fukfukfuk16 = (ObscuredInt) 16;
    ObscuredInt fukfukfuk17 = (ObscuredInt) 17;
    ObscuredInt fukfukfuk18 = (ObscuredInt) 18;
    ObscuredInt fukfukfuk19 = (ObscuredInt) 19;
    ObscuredInt fukfukfuk20 = (ObscuredInt) 20;
    ObscuredInt fukfukfuk21 = (ObscuredInt) 21;
    ObscuredInt fukfukfuk22 = (ObscuredInt) 22;
    ObscuredInt fukfukfuk23 = (ObscuredInt) 23;
    ObscuredInt fukfukfuk24 = (ObscuredInt) 24;
    ObscuredInt fukfukfuk25 = (ObscuredInt) 25;
    ObscuredInt fukfukfuk26 = (ObscuredInt) 26;
    ObscuredInt fukfukfuk27 = (ObscuredInt) 27;
    ObscuredInt fukfukfuk28 = (ObscuredInt) 28;
    ObscuredInt fukfukfuk29 = (ObscuredInt) 29;
    ObscuredInt fukfukfuk30 = (ObscuredInt) 30;
    ObscuredInt fukfukfuk31 = (ObscuredInt) 31;
    ObscuredInt fukfukfuk32 = (ObscuredInt) 32;
    ObscuredInt fukfukfuk33 = (ObscuredInt) 33;
    ObscuredInt fukfukfuk34 = (ObscuredInt) 34;
    ObscuredInt fukfukfuk35 = (ObscuredInt) 35;
    ObscuredInt fukfukfuk36 = (ObscuredInt) 36;
    ObscuredInt fukfukfuk37 = (ObscuredInt) 37;
    ObscuredInt fukfukfuk38 = (ObscuredInt) 38;
    ObscuredInt fukfukfuk39 = (ObscuredInt) 39;
    ObscuredInt fukfukfuk40 = (ObscuredInt) 40;
    ObscuredInt fukfukfuk41 = (ObscuredInt) 41;
    ObscuredInt fukfukfuk42 = (ObscuredInt) 42;
    ObscuredInt fukfukfuk43 = (ObscuredInt) 43;
    ObscuredInt fukfukfuk44 = (ObscuredInt) 44;
    ObscuredInt fukfukfuk45 = (ObscuredInt) 45;
    ObscuredInt fukfukfuk46 = (ObscuredInt) 46;
    ObscuredInt fukfukfuk47 = (ObscuredInt) 47;
    ObscuredInt fukfukfuk48 = (ObscuredInt) 48;
    ObscuredInt fukfukfuk49 = (ObscuredInt) 49;
    ObscuredInt fukfukfuk50 = (ObscuredInt) 50;
    ObscuredInt fukfukfuk51 = (ObscuredInt) 51;
    ObscuredInt fukfukfuk52 = (ObscuredInt) 52;
    ObscuredInt fukfukfuk53 = (ObscuredInt) 53;
    ObscuredInt fukfukfuk54 = (ObscuredInt) 54;
    ObscuredInt fukfukfuk55 = (ObscuredInt) 55;
    ObscuredInt fukfukfuk56 = (ObscuredInt) 56;
    ObscuredInt fukfukfuk57 = (ObscuredInt) 57;
    ObscuredInt fukfukfuk58 = (ObscuredInt) 58;
    ObscuredInt fukfukfuk59 = (ObscuredInt) 59;
    ObscuredInt fukfukfuk60 = (ObscuredInt) 60;
    ObscuredInt fukfukfuk61 = (ObscuredInt) 61;
    ObscuredInt fukfukfuk62 = (ObscuredInt) 62;
    ObscuredInt fukfukfuk63 = (ObscuredInt) 63;
    ObscuredInt fukfukfuk64 = (ObscuredInt) 64;
    ObscuredInt fukfukfuk65 = (ObscuredInt) 65;
    ObscuredInt fukfukfuk66 = (ObscuredInt) 66;
    ObscuredInt fukfukfuk67 = (ObscuredInt) 67;
    ObscuredInt fukfukfuk68 = (ObscuredInt) 68;
    ObscuredInt fukfukfuk69 = (ObscuredInt) 69;
    ObscuredInt fukfukfuk70 = (ObscuredInt) 70;
    ObscuredInt fukfukfuk71 = (ObscuredInt) 71;
    ObscuredInt fukfukfuk72 = (ObscuredInt) 72;
    ObscuredInt fukfukfuk73 = (ObscuredInt) 73;
    ObscuredInt fukfukfuk74 = (ObscuredInt) 74;
    ObscuredInt fukfukfuk75 = (ObscuredInt) 75;
    ObscuredInt fukfukfuk76 = (ObscuredInt) 76;
    ObscuredInt fukfukfuk77 = (ObscuredInt) 77;
    ObscuredInt fukfukfuk78 = (ObscuredInt) 78;
    ObscuredInt fukfukfuk79 = (ObscuredInt) 79;
    ObscuredInt fukfukfuk80 = (ObscuredInt) 80;
    ObscuredInt fukfukfuk81 = (ObscuredInt) 81;
    ObscuredInt fukfukfuk82 = (ObscuredInt) 82;
    ObscuredInt fukfukfuk83 = (ObscuredInt) 83;
    ObscuredInt fukfukfuk84 = (ObscuredInt) 84;
    ObscuredInt fukfukfuk85 = (ObscuredInt) 85;
    ObscuredInt fukfukfuk86 = (ObscuredInt) 86;
    ObscuredInt fukfukfuk87 = (ObscuredInt) 87;
    ObscuredInt fukfukfuk88 = (ObscuredInt) 88;
    ObscuredInt fukfukfuk89 = (ObscuredInt) 89;
    ObscuredInt fukfukfuk90 = (ObscuredInt) 90;
    ObscuredInt fukfukfuk91 = (ObscuredInt) 91;
    ObscuredInt fukfukfuk92 = (ObscuredInt) 92;
    ObscuredInt fukfukfuk93 = (ObscuredInt) 93;
    ObscuredInt fukfukfuk94 = (ObscuredInt) 94;
    ObscuredInt fukfukfuk95 = (ObscuredInt) 95;
    ObscuredInt fukfukfuk96 = (ObscuredInt) 96;
    ObscuredInt fukfukfuk97 = (ObscuredInt) 97;
    ObscuredInt fukfukfuk98 = (ObscuredInt) 98;
    ObscuredInt fukfukfuk99 = (ObscuredInt) 99;

    ObscuredBool fukingbool = false;
    ObscuredBool fukingbool2 = true;

    ObscuredFloat wowwtf = 3.50f;
    ObscuredFloat wowwtf2 = 2.50f;
    ObscuredFloat wowwtf3 = 1.50f;
    ObscuredFloat wowwtf4 = 0.50f;

    ObscuredFloat wowwtf5 = 0.95f;
    ObscuredFloat wowwtf6 = 0.9f;
    ObscuredFloat wowwtf7 = 0.85f;
    ObscuredFloat wowwtf8 = 0.8f;
    ObscuredFloat wowwtf9 = 0.75f;
    ObscuredFloat wowwtf10 = 0.7f;
    ObscuredFloat wowwtf11 = 0.65f;
    ObscuredFloat wowwtf12 = 0.6f;
    ObscuredFloat wowwtf13 = 0.55f;
    ObscuredFloat wowwtf14 = 0.45f;
    ObscuredFloat wowwtf15 = 1.95f;
    ObscuredFloat wowwtf16 = 1.80f;

    /// <summary>
    /// Running total of amounts passed to Spent. It lives only in memory, so it starts again at 0
    /// each time the component is created.
    /// </summary>
    int spent = 0;

	void Awake () {

        // Each slot holds its index plus one, so fukers[0] is 1 and fukers[99998] is 99999.
        fukers = new ObscuredInt[99999];

        for (int i = 0; i < fukers.Length; i++) {
            fukers[i] = (ObscuredInt) (i+1);
        }

        fukersdot = new ObscuredFloat[400];

        // Each slot adds 0.01 to the one before it, so slot 0 is 0.01, slot 1 is about 0.02 and
        // slot 399 is about 4.00. Because the values are summed, float rounding builds up along
        // the array.
        for (int i = 0; i < fukersdot.Length; i++) {
            if (i == 0) {
                fukersdot[0] = (ObscuredFloat)0.01f;
            }
            else {
                fukersdot[i] = (ObscuredFloat)((float)fukersdot[i-1] + 0.01f);
            }
        }

        // Both keys are set before Load, so the gems value Load reads is rebuilt after the keys
        // change.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = Definitions.AAEnKey;

        ObscuredInt.SetNewCryptoKey(92173826);
        Load();
    }

    void Start () {

        // All three detectors start in Start, after Awake has already loaded the gem count.
        // Injection hits are logged first and then handled as a confirmed hack.
        SpeedHackDetector.StartDetection(OnFingHackerDetected);
        ObscuredCheatingDetector.StartDetection(OnFingHackerDetected);
        InjectionDetector.StartDetection(OnInjectionDetected);

        // Unity runs Awake before Start, so Gems already holds the loaded value here.
        GameController.instance.hud.uiGems.UpdateGemCount(Gems);
    }

    /// <summary>
    /// Public hook that lets other code report a cheat through the same path the detectors use.
    /// </summary>
    public void ManWTF() {
        OnFingHackerDetected();
    }

    void OnInjectionDetected() {
        MyAnalytics.LogSuccess("DLLINJECTION");
        OnFingHackerDetected();
    }

    #region Detectors 
    /// <summary>
    /// Writes the confirmhack tag as the string "true" and sets the static flag, so other code such
    /// as HasPurchased can see it. It logs the event and drops the network connection only when
    /// Photon is not in offline mode.
    /// </summary>
    void OnFingHackerDetected() {

        ES2.Save("true", Definitions.m_CharacterSavePath + "&tag=confirmhack");
        GameController.fingHacker = true;

        MyAnalytics.LogWTF("ConfirmedHack", "ConfirmedHack");

        if (PhotonNetwork.offlineMode == false) {
            GameController.instance.networkManager.Disconnect();
        }

    }
    #endregion

    void Load() {

        // When there is no gems tag, gems keeps its default of 0.
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=gems")) {
            int transaction  = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=gems");
            gems = (ObscuredInt) transaction;
        }

        // A saved count above 10000 or below 0 is flagged as a hack. For example, a loaded 12000
        // becomes 0 in memory, but the file is not rewritten until the next Save.
        if (gems > 10000 || gems < 0) {
            ES2.Save("true", Definitions.m_CharacterSavePath + "&tag=confirmhack");
            GameController.fingHacker = true;
            gems = (ObscuredInt)0;

            MyAnalytics.LogWTF(GameController.instance.uid, "PlusOrMinusGG");
        }
    }

    void Save() {
        // Converted to a plain int first, so the file holds an ordinary int and not an Obscured
        // value.
        int saveGems = (int)gems;
        ES2.Save(saveGems, Definitions.m_CharacterSavePath + "&tag=gems");
    }

    public int Gems {
        get { 
            return (int)gems;
        }
    }

    /// <summary>
    /// A flagged player who buys is logged before the purchased tag is written. The purchase is
    /// recorded either way.
    /// </summary>
    public void HasPurchased() {
        if (GameController.fingHacker) {
            MyAnalytics.LogWTF(GameController.instance.uid, "Hacker purchase");
        }

        ES2.Save(true, Definitions.m_CharacterSavePath + "&tag=purchased");
    }

    public void Spent(int i) {

        spent += i;
        // Flags only when all three conditions hold. For example, three calls of 300 give 900,
        // which passes the 650 limit once, and each later call that still meets the other
        // conditions writes the tag and logs again.
        if (spent > 650 && Purchased() == false && GameController.instance.HowOldAreYou() < 10) {
            ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=fuknut");
            MyAnalytics.LogWTF(GameController.instance.uid, "BIGSPENDER");
        }

    }

    /// <summary>
    /// Checks only that the purchased tag exists, not the value stored under it.
    /// </summary>
    public bool Purchased() {
        return ES2.Exists(Definitions.m_CharacterSavePath + "&tag=purchased");
    }

    public void RemoveGems(int quantity)
    {
        GameController.instance.sound.PlaySfx(Sfx.gem);
        // Nothing checks that the result stays at or above 0. The gems tag is saved right away,
        // and then GameController's own Save runs as well.
        gems = gems - quantity;
        Save();
        GameController.instance.hud.uiGems.UpdateGemCount(Gems);

        GameController.instance.Save();
    }

    public void AddGem(int quantity)
    {
        GameController.instance.sound.PlaySfx(Sfx.gem);
        // Unlike RemoveGems, this saves only the gems tag and does not call GameController's Save.
        gems = gems + quantity;
        Save();
        GameController.instance.hud.uiGems.UpdateGemCount(Gems);
    }

    /// <summary>
    /// Reloads the count the way Load does, but without the 0 to 10000 range check. It sets 0 when
    /// no gems tag exists, and it always pushes the result to the HUD.
    /// </summary>
    public void RefreshFromSave() {

        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=gems")) {
            int transaction  = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=gems");
            gems = (ObscuredInt) transaction;
            GameController.instance.hud.uiGems.UpdateGemCount(Gems);
        }
        else {
            gems = (ObscuredInt) 0;
            GameController.instance.hud.uiGems.UpdateGemCount(Gems);
        }
    }
}
