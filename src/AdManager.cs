/*
 * Shows rewarded videos through Unity Ads, and falls back to a Google Mobile Ads rewarded video
 * when a Unity Ads show fails. The caller's reward action is kept in one shared callback field.
 * Whichever network reports a completed view runs it once, clears it, and adds one to that
 * network's view count saved with ES2. Start must run before any show, because it builds the show
 * options and takes the shared rewarded-video object.
 */
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
	[SerializeField]
	private string testID = "ca-app-pub-XXXXXXXXXXXXXXXX/TEST_AD_UNIT_ID";
	[SerializeField]
	private string and_admob = "ca-app-pub-XXXXXXXXXXXXXXXX/ANDROID_AD_UNIT_ID";
	[SerializeField]
	private string ios_admob = "ca-app-pub-XXXXXXXXXXXXXXXX/IOS_AD_UNIT_ID";

	/// <summary>
	/// When true, whichever instance is claimed first, by Awake or by the instance getter, is kept
	/// across scene loads.
	/// </summary>
	public bool dontDestoryOnLoad;

	private System.Action callback;
	private static AdManager _instance;

	public static AdManager instance
	{
		get
		{
			if (_instance == null)
			{
				// Covers callers that ask before any Awake has run, by taking the manager already
				// in the scene.
				_instance = FindObjectOfType<AdManager>();
				if(_instance.dontDestoryOnLoad)
				    DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			if(dontDestoryOnLoad)
			    DontDestroyOnLoad(this);
		}
		else if (this != _instance)
		{
			// A later duplicate removes its whole GameObject, so one manager owns the callback and
			// the ad event handlers.
			Destroy(gameObject);
		}
	}

    public enum RewardType
    {
        prize,
        none
    }

    // Use this for initialization
    void Start ()
    {
        // Built once and reused for every Unity Ads show, so each result is routed to
        // HandleShowResult.
        resultOptions = new ShowOptions();
        resultOptions.resultCallback = HandleShowResult;

        string gameID = "UNITY_ADS_GAME_ID";
        admobAd = RewardBasedVideoAd.Instance;

        if (Advertisement.isSupported && !Advertisement.isInitialized)
            Advertisement.Initialize(gameID);

        admobAd.OnAdRewarded += AdmobAd_OnAdRewarded;
        admobAd.OnAdFailedToLoad += AdmobAd_OnAdFailedToLoad;
        admobAd.OnAdLoaded += AdmobAd_OnAdLoaded;

        // The working copies start from the saved totals, so each reward adds to the stored count.
        viewCount = VideoCount;
        admobCount = AdmobCount;

        LoadAdmobAd();
    }

    // The ad object outlives this manager, so its handlers are taken off with it.
    void OnDestroy()
    {
        if (admobAd == null)
            return;
        admobAd.OnAdRewarded -= AdmobAd_OnAdRewarded;
        admobAd.OnAdFailedToLoad -= AdmobAd_OnAdFailedToLoad;
        admobAd.OnAdLoaded -= AdmobAd_OnAdLoaded;
    }

    public int AdmobCount
    {
        get
        {
            if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=amob_view"))
            {
                return ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=amob_view");
            }
            return 0;
        }
    }

    public int VideoCount
    {
        get
        {
            if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=fixed_ad_view"))
            {
                return ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=fixed_ad_view");
            }
            return 0;
        }
    }

    /// <summary>
    /// Both load outcomes clear the flag so a later LoadAdmobAd can send a new request; a failed
    /// load is not retried here.
    /// </summary>
    private void AdmobAd_OnAdLoaded(object sender, System.EventArgs e)
    {
        loading = false;
    }

    private void AdmobAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        loading = false;
    }

    private void AdmobAd_OnAdRewarded(object sender, System.EventArgs e)
    {
        StartCoroutine(_DelayedReward());
    }

    WaitForSeconds adMobWait = new WaitForSeconds(0.5f);

    IEnumerator _DelayedReward()
    {
        yield return adMobWait;

        // The reward counts only while a callback is still pending, but the next load starts
        // either way.
        if (callback != null)
        {
            callback();
            callback = null;
            admobCount++;
            ES2.Save<int>(admobCount, Definitions.m_CharacterSavePath + "&tag=amob_view");
        }
        LoadAdmobAd();
    }



    bool loading;

    void LoadAdmobAd()
    {
        // The flag keeps one load request in flight at a time.
        if (!loading)
        {
            loading = true;
            AdRequest req = new AdRequest.Builder().Build();
            // Every non-Android platform, the editor included, uses the iOS unit ID.
            if (Application.platform == RuntimePlatform.Android)
            {
                admobAd.LoadAd(req, and_admob);
            }
            else
            {
                admobAd.LoadAd(req, ios_admob);
            }
        }
    }

    void ShowAdmobAd()
    {
        if (admobAd.IsLoaded())
        {
            admobAd.Show();
        }
        else if (!loading)
        {
            LoadAdmobAd();
        }
    }

    bool loadingAd;

    int viewCount;
    int admobCount;
    ShowOptions resultOptions;
    RewardBasedVideoAd admobAd;

    public bool AdIsReady()
    {
        // Reports Unity Ads readiness only; the fallback ad's state is not checked.
        return Advertisement.IsReady();
    }


    public void ShowAdWithCallback(System.Action callback)
    {
        // Replaces any callback still pending from an earlier show.
        this.callback = callback;
        Advertisement.Show("rewardedVideo", resultOptions);
    }

    private void HandleShowResult(ShowResult result)
    {
		switch(result)
		{
		case ShowResult.Finished:
			if (callback != null)
			{
				callback ();
				callback = null;
				viewCount++;
				ES2.Save<int> (viewCount, Definitions.m_CharacterSavePath + "&tag=fixed_ad_view");
			}
			break;
		// A skipped view grants nothing, and the callback stays stored until the next
		// ShowAdWithCallback replaces it.
		case ShowResult.Skipped:
			break;
		case ShowResult.Failed:
			MyAnalytics.LogFail ("ad", "Fail");
			// If the fallback video is loaded and watched through, _DelayedReward runs the same
			// stored callback.
			ShowAdmobAd ();
			break;
		}
    }
}
