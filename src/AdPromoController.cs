/*
 * Decides when to offer two timed rewards: an ad chest spawned at the town entry in offline play,
 * and a HUD button that pays gems for a watched ad. Each has a UTC timestamp saved with ES2. Awake
 * loads it, the Check methods compare it plus a delay in minutes against now, and it is reset when
 * the chest is opened or the gems are paid. Both checks do nothing until ServerCheck.UPDATED is
 * set, and nothing while TimeHacker reports a tampered clock.
 */
using UnityEngine;
using System.Collections;
using System;

public class AdPromoController : MonoBehaviour
{
    public ItemAsset adChest;
    public GameObject currentChest;

    string adChestSave;
    string menuAdViewSave;

    private DateTime lastOpened;
    private DateTime lastViewed;

    /// <summary>
    /// Minutes after the last opening before a new chest may spawn: 60 at start, then 15 through 59
    /// once AdChestOpened re-rolls it, since the integer Range excludes 60.
    /// </summary>
    int adChestDelay = 60;
    int menuAdViewDelay = 240;

    int menuAdReward = 2;

    bool logged;
    bool viewed;

    void Awake()
    {
        adChestSave = Definitions.m_CharacterSavePath + "&tag=adChest";
        menuAdViewSave = Definitions.m_CharacterSavePath + "&tag=menuAd";

        if (ES2.Exists(adChestSave))
        {
            lastOpened = Helpers.ConvertFromUnixTimestamp(ES2.Load<double>(adChestSave));
        }
        else
        {
            // The first run backdates 50 minutes, so with the 60-minute delay the first chest can
            // appear 10 minutes later.
            lastOpened = DateTime.UtcNow.AddMinutes(-50);
            ES2.Save<double>(Helpers.ConvertToUnixTimestamp(lastOpened), adChestSave);
        }

        if (ES2.Exists(menuAdViewSave))
        {
            lastViewed = Helpers.ConvertFromUnixTimestamp(ES2.Load<double>(menuAdViewSave));
        }
        else
        {
            // Backdated 300 minutes, more than the 240-minute delay, so the gem button can show on
            // the first check.
            lastViewed = DateTime.UtcNow.AddMinutes(-300);
            ES2.Save<double>(Helpers.ConvertToUnixTimestamp(lastViewed), menuAdViewSave);
        }
    }

    /// <summary>
    /// Reports clock tampering when the local time is more than one day later than the server timestamp.
    /// Once that has been found it stays set for the session, and it is logged and saved only once.
    /// </summary>
    bool TimeHacker()
    {
        if (logged || (DateTime.UtcNow.AddDays(-1) > Helpers.ConvertFromUnixTimestamp(ServerCheck.TS)))
        {
            if (!logged)
            {
                logged = true;
                MyAnalytics.LogWTF("TH", "TIME HACKER");
                ES2.Save<bool>(true, "ph.es");
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The viewed flag hides the offer while the ad is showing, and for 60 seconds after.
    /// </summary>
    public void WatchAdForGems()
    {
        viewed = true;
        StartCoroutine(ResetViewed());
        GameController.instance.hud.adForGemButton.SetActive(false);
        AdManager.instance.ShowAdWithCallback(RewardGems);
    }

    IEnumerator ResetViewed()
    {
        yield return new WaitForSeconds(60);
        viewed = false;
    }

    /// <summary>
    /// Runs only when AdManager reports a finished view; saving the time restarts the 240-minute
    /// wait.
    /// </summary>
    void RewardGems()
    {
        MyAnalytics.LogSuccess("MenuAd");
        GameController.instance.goods.AddGem(menuAdReward);
        lastViewed = DateTime.UtcNow;
        ES2.Save<double>(Helpers.ConvertToUnixTimestamp(lastViewed), menuAdViewSave);
        GameController.instance.hud.adForGemButton.SetActive(false);
    }

    public void CheckForMenuAd()
    {
        if (!ServerCheck.UPDATED || TimeHacker() || viewed)
        {
            return;
        }

        // Example: a reward paid at minute 0 keeps the button hidden for every check until after
        // minute 240.
        if (lastViewed.AddMinutes(menuAdViewDelay) < DateTime.UtcNow)
        {
            GameController.instance.hud.adForGemButton.SetActive(true);
        }
        else
        {
            GameController.instance.hud.adForGemButton.SetActive(false); 
        }
    }

    public void CheckForAdPromo()
    {
        if (!PhotonNetwork.offlineMode)
            return;

        
        if (!ServerCheck.UPDATED || TimeHacker())
        {
            return;
        }

        if (lastOpened.AddMinutes(adChestDelay) < DateTime.UtcNow)
        {
            // A new chest is taken from the pool only when none exists or the last one is
            // inactive, so this controller does not add a second while one is active.
            if (currentChest == null || !currentChest.activeInHierarchy)
            {
                currentChest = FastPoolManager.GetPool(adChest.id, adChest.prefab).FastInstantiate();

                currentChest.GetComponent<AdChest>().Init(GameController.instance.town.otherEntry.position);
            }
        }
    }


    public void AdChestOpened()
    {
        lastOpened = DateTime.UtcNow;
        ES2.Save<double>(Helpers.ConvertToUnixTimestamp(lastOpened), adChestSave);
        adChestDelay = UnityEngine.Random.Range(15, 60);
    }
}
