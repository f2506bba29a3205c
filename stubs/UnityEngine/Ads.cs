// Stand-in for Google's ad SDK (GoogleMobileAds.Api): no ad ever loads.
using System;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus { }

    public static class MobileAds
    {
        /// <summary>
        /// The callback is never called here, whereas the Google Mobile Ads SDK calls it once
        /// initialisation finishes.
        /// </summary>
        public static void Initialize(Action<InitializationStatus> callback) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdOpening, OnAdClosed;
        public InterstitialAd(string id) { }
        public void LoadAd(AdRequest request) { }
        public bool IsLoaded() => false;
        public void Show() { }
        public void Destroy() { }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdOpening, OnAdClosed, OnAdRewarded, OnAdFailedToLoad;
        public void LoadAd(AdRequest request, string id) { }
        public bool IsLoaded() => false;
        public void Show() { }
    }
}
