/*
 * Loads Google Mobile Ads interstitials ahead of time and shows them later through static calls
 * that all go through the single instance stored in _this. Interstital builds an ad and wraps its
 * IsLoaded and Show pair in a PreparedAd. PrepareToShow stores that under its ad unit id, and
 * ShowPrepared later takes it out and starts a coroutine that shows it once it has loaded. Opening
 * an ad pauses the AudioListener and closing one resumes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdsController : MonoBehaviour {
    /// <summary>
    /// Once true, Interstital returns null, so no new interstitial is requested; read from
    /// PlayerPrefs by SetAdsRemoved and forced true by Delete.
    /// </summary>
    public static bool adsRemoved;

    private static AdsController _this;
    private static string completeLevel;


    private static bool NoInternetConnection => Application.internetReachability == NetworkReachability.NotReachable;
    

    private readonly Dictionary<string, PreparedAd> preparedAds = new Dictionary<string, PreparedAd>();


    private void OnAwake() {
        SetAdsRemoved();
        _this = this;

        if (!adsRemoved) {
            MobileAds.Initialize(status => {});
        }
    }


    private static void OnAdOpened(object sender, EventArgs args) {
        AudioListener.pause = true;
    }

    private static void OnAdClosed(object sender, EventArgs args) {
        AudioListener.pause = false;

        if (sender is InterstitialAd) {
            (sender as InterstitialAd).Destroy();
        }
    }


    /// <summary>
    /// Returns null when ads are removed, when an ad for this id is already queued, or when there
    /// is no connection; in the last case the controller, if one is given, is told of the failure.
    /// Loading is started but not awaited, so the PreparedAd may not be loaded yet.
    /// </summary>
    private static PreparedAd Interstital(string id, IInterstitialController controller) {
        if (adsRemoved || _this.preparedAds.ContainsKey(id))
            return null;

        if (NoInternetConnection) {
            controller?.OnFailedToLoad();
            return null;
        }

        InterstitialAd ad = new InterstitialAd(id);
        ad.OnAdOpening += OnAdOpened;
        ad.OnAdClosed += OnAdClosed;
        AdRequest req = new AdRequest.Builder().Build();
        ad.LoadAd(req);

        return new PreparedAd(ad.IsLoaded, ad.Show);
    }

    private static void PrepareToShow(string id, PreparedAd ad) {
        if (ad == null) 
            return;

        if (!_this.preparedAds.ContainsKey(id)) {
            _this.preparedAds.Add(id, ad);
        }
    }

    private static void Show(PreparedAd ad) {
        if (ad != null) {
            _this.StartCoroutine(_this.WaitForLoad(ad));
        }
    }

    private static void ShowPrepared(string id) {
        // The bool test on _this covers both a null and a destroyed instance; the entry is removed
        // so each prepared ad is shown at most once.
        if (_this && _this.preparedAds.TryGetValue(id, out PreparedAd ad)) {
            Show(ad);
            _this.preparedAds.Remove(id);
        }
    }

    public static void RemoveAds() {
        PlayerPrefs.SetInt("adsRemoved", 1);
        SetAdsRemoved();
    }

    private static void SetAdsRemoved() {
        adsRemoved = PlayerPrefs.GetInt("adsRemoved").ToBool();
    }


    private PreparedAd RewardVideo(string id, IRewardVideoController controller) {
        if (NoInternetConnection)
            return null;

        RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;
        ad.OnAdOpening += OnAdOpened;
        ad.OnAdClosed += OnAdClosed;
        ad.OnAdRewarded += controller.OnReward;
        ad.OnAdFailedToLoad += controller.OnFailedToLoad;
        AdRequest req = new AdRequest.Builder().Build();
        ad.LoadAd(req, id);

        return new PreparedAd(ad.IsLoaded, ad.Show);
    }


    private void Delete() {
        Destroy(gameObject);
        adsRemoved = true;
    }


    /// <summary>
    /// WaitUntil polls isLoaded every frame, so an ad that never loads is never shown and the
    /// coroutine stays suspended.
    /// </summary>
    private IEnumerator WaitForLoad(PreparedAd ad) {
        WaitUntil wait = new WaitUntil(ad.isLoaded);

        yield return wait;
        ad.onLoad();
    }


    /// <summary>
    /// Destroys this object and marks ads as removed, so Interstital returns null from then on.
    /// </summary>
    private void Awake() {
        Delete();
    }


    public static void OnBeginLevel() {
        PrepareToShow(completeLevel, Interstital(completeLevel, null));
    }

    public static void OnCompleteLevel() {
        ShowPrepared(completeLevel);
    }

    
    private class PreparedAd {
        public readonly Func<bool> isLoaded;
        public readonly Action onLoad;

        public PreparedAd(Func<bool> isLoaded, Action onLoad) {
            this.isLoaded = isLoaded;
            this.onLoad = onLoad;
        }
    }
}
