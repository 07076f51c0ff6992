/*
 * Runs AdMob banner, interstitial and rewarded video ads around death and game-over events. Awake
 * creates all three ad types and starts loading them, and it keeps the banner hidden. A death
 * shows the banner and may reveal the reward offer, while confirming game over hides both and
 * tries an interstitial. Interstitials and offers are both throttled by Time.time stamps, and a
 * granted reward adds diamonds through ShopManager.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) { }
}

public class AdsManager : MonoBehaviour
{
    private BannerView banner;

    private string appId = "YOUR_ADMOB_APP_ID";
    private string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
    private string videoAdId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    private string rewardVideoAdId = "YOUR_ADMOB_REWARDED_UNIT_ID";
    
    /// <summary>
    /// Minimum gaps, in Time.time seconds, between interstitials and between reward offers.
    /// </summary>
    private float intervalBetweenAdsInSeconds = 135f;
    private float intervalBetweenRewardVideoAdInSeconds = 90f;
    /// <summary>
    /// Starting at -2 bypasses the == -1 shortcut in ShowVideoAd, so the first interstitial waits
    /// until Time.time reaches 133 s (133 - (-2) = 135).
    /// </summary>
    private float latestDisplayedAdTime = -2;
    /// <summary>
    /// The -1 start makes the first death always eligible for the offer through the == -1 check.
    /// </summary>
    private float latestDisplayedRewardVideoAdTime = -1;

    private InterstitialAd videoAd;

    private RewardBasedVideoAd rewardVideoAd;
    
    public GameObject ShopManager;
    
    private ShopManager ShopManagerScript;

    public GameObject rewardObject;

    void Awake()
    {
        ShopManagerScript = ShopManager.GetComponent<ShopManager>();
        MobileAds.Initialize(appId);
        
        RequestBanner();
        RequestInterstitial();
        // The banner is hidden right after its load request, so it appears only when OnPlayerDied
        // calls ShowBanner.
        banner.Hide();
        
        // Handlers are attached once to this shared instance and stay with it across reloads.
        rewardVideoAd = RewardBasedVideoAd.Instance;
        RequestRewardVideoAd();


        this.rewardVideoAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
        this.rewardVideoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        this.rewardVideoAd.OnAdOpening += HandleRewardBasedVideoOpened;
        this.rewardVideoAd.OnAdStarted += HandleRewardBasedVideoStarted;
        this.rewardVideoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
        this.rewardVideoAd.OnAdClosed += HandleRewardBasedVideoClosed;
        this.rewardVideoAd.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    public void RequestBanner()
    {
        banner = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        banner.LoadAd(request);
    }

    private void RequestInterstitial()
    {
        videoAd = new InterstitialAd(videoAdId);
        videoAd.OnAdClosed += Interstitial_OnAdClosed;
        AdRequest request = new AdRequest.Builder().Build();
        videoAd.LoadAd(request);
    }

    private void RequestRewardVideoAd()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardVideoAd.LoadAd(request, rewardVideoAdId);
    }

    /// <summary>
    /// A shown interstitial is destroyed and replaced with a freshly loading one, so ShowVideoAd
    /// can find a loaded ad next time.
    /// </summary>
    private void Interstitial_OnAdClosed(object sender, EventArgs e)
    {
        videoAd.Destroy();
        RequestInterstitial();
    }

    public void ShowVideoAd()
    {
        if (!videoAd.IsLoaded())
        {
            return;
        }
        
        // Example: if the last one was shown at 200 s, a call at 300 s is skipped (100 < 135) and
        // a call at 340 s shows it.
        if (latestDisplayedAdTime == -1 || Time.time - latestDisplayedAdTime >= intervalBetweenAdsInSeconds)
        {
            videoAd.Show();
            latestDisplayedAdTime = Time.time;
        }
    }

    private void ShowRewardVideoAd()
    {
        if (!rewardVideoAd.IsLoaded())
        {
            return;
        }
        rewardVideoAd.Show();
    }

    public void ShowBanner()
    {
        banner.Show();
    }

    public void HideBanner()
    {
        banner.Hide();
    }
    
    void OnEnable()
    {
        Player.OnPlayerDied += OnPlayerDied;
        GameManager.OnGameOverConfirmed += OnGameOverConfirmed;
    }
    
    void OnDisable()
    {
        Player.OnPlayerDied -= OnPlayerDied;
        GameManager.OnGameOverConfirmed -= OnGameOverConfirmed;
    }
    
    void OnPlayerDied()
    {
        ShowBanner();

        // The reward offer object appears at most once per 90 s, and its timestamp is set when the
        // offer is shown, not when a reward is watched.
        if ((latestDisplayedRewardVideoAdTime == -1 || Time.time - latestDisplayedRewardVideoAdTime >= intervalBetweenRewardVideoAdInSeconds)) 
        {
            rewardObject.SetActive(true);
            latestDisplayedRewardVideoAdTime = Time.time;
        }
    }

    void OnGameOverConfirmed()
    {
        HideBanner();
        rewardObject.SetActive(false);
        ShowVideoAd();
    }

    public void LoadReward()
    {
        ShowRewardVideoAd();
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        rewardObject.SetActive(false);
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Reloads after closing so the next offer has an ad; ShowRewardVideoAd does nothing until
        // loading finishes.
        RequestRewardVideoAd();
        print("HandleRewardBasedVideoClosed event received");
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Grants 20 diamonds, updates the shop label and saves the total under the Diamonds key as
        // a float.
        ShopManagerScript.diamondCount += 20;
        ShopManagerScript.diamondText.text = ShopManagerScript.diamondCount.ToString();
        PlayerPrefs.SetFloat("Diamonds", ShopManagerScript.diamondCount);
        // Backdates the interstitial stamp, so with the 135 s gap the next interstitial is allowed
        // 20 s after the reward (135 - 115).
        latestDisplayedAdTime = Time.time - 115f;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }


}
