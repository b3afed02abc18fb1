/*
 * Holds global constants and shared helpers: version strings, Easy Save (ES2) path strings,
 * save-slot indices, user-facing message templates, Unity layer numbers, hashed Animator parameter
 * ids, and formatters that build rich-text strings with sprite tags for prices and stats. Every
 * formatter reuses one static StringBuilder. Each one empties the builder first, appends its
 * parts, and returns a new string from ToString, so a returned string does not change on later
 * calls. Other classes read these members directly. For example, Furnace appends a tag to
 * m_CharacterSavePath to form its save key.
 */
using UnityEngine;
using System.Text;

public class Definitions
{
  public static string VERSION = "1.0";
  public static string BuildVersion = "1.07";

  /// <summary>
  /// These are ES2 path specs. The text before "?" is the file name and the query holds ES2
  /// settings. Callers add "&amp;tag=..." to address one entry inside that file, as Furnace does.
  /// </summary>
  public static string m_CharacterSavePath = "c.es?encrypt=true&encryptiontype=obfuscate&password=CHARACTER_SAVE_PASSWORD_PLACEHOLDER";
  public static string m_localSavePath = "l.es?encrypt=true&encryptiontype=obfuscate&password=LOCAL_SAVE_PASSWORD_PLACEHOLDER";

  public static string m_potentialHackPath = "ph.es?encrypt=true&encryptiontype=obfuscate&password=POTENTIAL_HACK_SAVE_PASSWORD_PLACEHOLDER";

  public static int KHACKGEM = 7501;

  //save keys
  public static int m_CharacterSlotPet = 0;
  public static int m_CharacterSlotRace = 1;
  public static int m_CharacterSlotNickname = 2;

    public static string kInventoryFullText = "Inventory full.";
    public static string kMissingMaterialsText = "Insufficient crafting materials.";
    /// <summary>
    /// Templates with "%s" or "%d" are filled by callers with string Replace. For example,
    /// EggHatcher translates kNeedText and then replaces "%s" with the translated egg title.
    /// </summary>
    public static string kJoinedText = "%s has joined the game.";
    public static string kLeftText = "%s has left the game.";
    public static string kDeleteSlotText = "Delete the selected character?";
    public static string kYes = "Yes";
    public static string kNo = "No";
    public static string kNeedBetterEquipement = "Need a better tool.";
    public static string kCantSellText = "Can't sell this.";
    public static string kCombineSuccess = "Success: %d%";
    public static string kCombineUnknown = "Unknown";
    public static string kCombineFailed = "Combine failed.";
    public static string kNotHost = "You are not the host!";
    public static string kNotEnoughtCoins = "Not enough Pixels.";
    public static string kZoneCostNeed = "Unable to activate zone, check the requirements.";
    public static string kRemoveFriendText = "Remove friend?";
    public static string kAddedFriendText = "Player added to friends list";
    public static string kCheckConnectionText = "Server unavaliable, please try again later.";
    public static string kNotEnoughtGems = "Not enough Gems.";
    public static string kImminentBoss = "Imminent BOSS!!!";
    public static string kCharacterLocked = "Character is locked!";
    public static string kPetLocked = "Pet is locked!";
    public static string kWatchAdOpen = "Watch Ad Open";
    public static string kCantDropText = "Can't drop that.";
    public static string kSavedToCloud = "Saved to cloud.";
    public static string kLoadedFromCloud = "Loaded from cloud.";
    public static string kSavedToCloudFail = "Failed saving to cloud.";
    public static string kLoadedFromCloudFail = "Failed loading from cloud.";
    public static string kConfirmSaveText = "Save to cloud?\n (Previous save will be overwritten)";
    public static string kConfirmLoadText = "Load save from cloud?\n (Current save will be overwritten)";
    public static string kSave = "Save";
    public static string kLoad = "Load";
    public static string kCancel = "Cancel";
    public static string kCanNotLoad = "Can not load when game in progress";
    public static string kCanNotSave = "Can not save when game in progress";
    public static string kDayText = "Day %d";
    public static string kActivateText = "Activate";
    public static string kBeResurrectedText = "Be resurrected or returned to town in .. <color=red>%d</color> seconds ..";
    public static string kMissingItem = "Missing item - %s";
    public static string kOutOfAmmo = "Out of ammunition";
    public static string kOutOfAmmoCustom = "Out of %s";
    public static string kShareTextText = "Let's play Cartoon Survival";
    public static string kDaysRewardText = " Days reward";
    public static string kNeedText = "You need %s";
    public static string kNotEnoughToken = "Not enough Suvival Coins.";
    public static string kUnlockedCharacter = "Unlocked Character - %s";
    public static string kSurvivalDayOnly = "Need to wait for day time.";
    public static string kPortalAllPlayers = "All players must be in town to activate Portal.";
    public static string kDealIap = "dealiap";
    public static string kSelectToSplit = "Select item to split";
    public static string kPetInterval = "pet.interval";

    public static int kDmgTextPoolId = 10001;
    /// <summary>
    /// Unity layer indices must lie in 0 to 31, and every value here does.
    /// </summary>
    public static int kInteractableLayer = 8;
    public static int kWeaponLayer = 9;
    public static int kPlayerLayer = 10;
    public static int kObstacleLayer = 11;
    public static int kEnemyLayer = 21;
    public static int kNPCLayer = 24;
    public static int kBlockTrap = 28;
    public static int kTrapInteractable = 29;
    public static int kEnemyMissile = 30;

    /// <summary>
    /// Hashing each parameter name once lets Animator calls use the int overloads instead of
    /// hashing the string on every call.
    /// </summary>
    public static readonly int anim_Move = Animator.StringToHash("Moving");
    public static readonly int anim_Attack = Animator.StringToHash("Attack");
    public static readonly int anim_Direction = Animator.StringToHash("Direction");
    public static readonly int anim_Charging = Animator.StringToHash("Charging");
    public static readonly int anim_Jump = Animator.StringToHash("Jump");
    public static readonly int anim_Open = Animator.StringToHash("Open");
    public static readonly int anim_Idle = Animator.StringToHash("Idle");
    public static string AAEnKey = "AA_ENCRYPTION_KEY_PLACEHOLDER";
    /// <summary>
    /// Black with alpha 0, which is fully transparent.
    /// </summary>
    public static Color m_FadedBlack = new Color(0f, 0f, 0f, 0);

    private static StringBuilder sb = new StringBuilder();

    public static int kGameFullError = 32765;
    public static string kGameFullText = "Game is full.";

    /// <summary>
    /// Builds "&lt;price&gt;&lt;sprite=5&gt;", so 120 gives "120&lt;sprite=5&gt;". The builder must
    /// be emptied first, or the previous call's text would come before the new one.
    /// </summary>
    public static string TokenString(int price)
    {
        sb.Remove(0, sb.Length);
        sb.Append(price);
        sb.Append("<sprite=5>");
        return sb.ToString();
    }

    public static string PriceString(int price)
    {
        sb.Remove(0, sb.Length);
        sb.Append(price);
        sb.Append("<sprite=4>");
        return sb.ToString();
    }

    /// <summary>
    /// 2.5 gives " &lt;color=green&gt;(+2.5)&lt;/color&gt;". Appending a float uses the current
    /// culture, so some locales print a comma as the decimal separator.
    /// </summary>
    public static string AdditionalSuccess(float val)
    {
        sb.Remove(0, sb.Length);
        sb.Append(" <color=green>(+");
        sb.Append(val);
        sb.Append(")</color>");
        return sb.ToString();
    }

    public static string GemPrice(int price)
    {
        sb.Remove(0, sb.Length);
        sb.Append(price);
        sb.Append("<sprite=6>");
        return sb.ToString();
    }

    /// <summary>
    /// Each stat formatter puts its icon sprite first and then the value. Zero or negative values
    /// show "-", so AtkStr(0) gives "&lt;sprite=0&gt;-" and AtkStr(12) gives "&lt;sprite=0&gt;12".
    /// </summary>
    public static string AtkStr(int val)
    {
        sb.Remove(0, sb.Length);
        sb.Append("<sprite=0>");
        sb.Append(val > 0 ? val.ToString() : "-");
        return sb.ToString();
    }

    public static string DefStr(int val)
    {
        sb.Remove(0, sb.Length);
        sb.Append("<sprite=7>");
        sb.Append(val > 0 ? val.ToString() : "-");
        return sb.ToString();
    }

    /// <summary>
    /// Float version of the same pattern: SpdStr(1.5f) gives "&lt;sprite=9&gt;1.5", and 0 or less
    /// gives "&lt;sprite=9&gt;-".
    /// </summary>
    public static string SpdStr(float val)
    {
        sb.Remove(0, sb.Length);
        sb.Append("<sprite=9>");
        sb.Append(val > 0 ? val.ToString() : "-");
        return sb.ToString();
    }


    /// <summary>
    /// Returns false only when the app's bundle identifier exactly matches the compared string, and
    /// true in every other case.
    /// </summary>
    public static bool FakeFuck()
    {
        return Application.bundleIdentifier == "com.talvoria.cartoonsurvival" ? false : true;

    }

    public static string MAtkStr(int val)
    {
        sb.Remove(0, sb.Length);
        sb.Append("<sprite=1>");
        sb.Append(val > 0 ? val.ToString() : "-");
        return sb.ToString();
    }

    public static string HpStr(int val)
    {
        sb.Remove(0, sb.Length);
        sb.Append("<sprite=3>");
        sb.Append(val > 0 ? val.ToString() : "-");
        return sb.ToString();
    }

    public static string MpStr(int val)
    {
        sb.Remove(0, sb.Length);
        sb.Append("<sprite=8>");
        sb.Append(val > 0 ? val.ToString() : "-");
        return sb.ToString();
    }

    public static string StaminaStr(int val)
    {
        sb.Remove(0, sb.Length);
        sb.Append("<sprite=2>");
        sb.Append(val > 0 ? val.ToString() : "-");
        return sb.ToString();
    }

    /// <summary>
    /// With int arguments, UnityEngine.Random.Range excludes max, so RandomNumber(1, 6) yields 1 to
    /// 5. When min equals max it returns min.
    /// </summary>
    public static int RandomNumber(int min, int max)
    {
        return Random.Range(min, max);
    }

}
