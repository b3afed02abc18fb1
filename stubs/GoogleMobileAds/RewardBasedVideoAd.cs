// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): a rewarded video that loads at once and always rewards.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    // Loading never fails here; the game's handler names the type.
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            UnityEngine.Engine.Resetting += () => instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            if (OnAdLoaded != null)
                OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            // Rewards at once with empty arguments; the real SDK rewards after the video is
            // watched and passes a Reward.
            if (OnAdRewarded != null)
                OnAdRewarded(this, EventArgs.Empty);
        }
    }
}
