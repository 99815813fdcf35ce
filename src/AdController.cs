using GoogleMobileAds.Api;
using System.Collections;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;
using UnityEngine;

public class AdController : MonoBehaviour
{
    #if UNITY_EDITOR
    private static string bannerAndroidID = "unused";
    #else
    private static string bannerAndroidID = "YOUR_ADMOB_BANNER_ANDROID_ID";
    #endif

    public string appAndroidID = "YOUR_ADMOB_APP_ANDROID_ID";
    public string appIOSID = "YOUR_ADMOB_APP_IOS_ID";

    private static string bannerIOSID = "YOUR_ADMOB_BANNER_IOS_ID";
    public string interstitialAndroidID = "YOUR_ADMOB_INTERSTITIAL_ANDROID_ID";
    public string interstitialIOSID = "YOUR_ADMOB_INTERSTITIAL_IOS_ID";
    public string rewardVideoAndroidID = "YOUR_ADMOB_REWARDED_ANDROID_ID";
    public string rewardVideoIOSID = "YOUR_ADMOB_REWARDED_IOS_ID";

    public static System.Action OnVideoRewarded;
    public static System.Action OnVideoRewardClosed;
    public static System.Action OnVideoRewardOpened;
    public static System.Action OnVideoRewardedCallback;

    private static Action OnInterstitialClosed;

    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;

    public static AdController Instance
    {
        get
        {
            if (!m_instance)
            {
                var adController = FindObjectOfType<AdController>();
                adController.Init();
            }

            return m_instance;
        }
    }

    private static AdController m_instance;

    public static BoolReactiveProperty RewardVideoAvailable = new BoolReactiveProperty(false);
    public bool AllowAD
    {
        get
        {
            return ObscuredPrefs.GetBool("ada", true);
        }

        set
        {
            ObscuredPrefs.SetBool("ada", value);
        }
    }

    public bool IsRewardedVideoLoaded => rewardBasedVideo.IsLoaded();

    public void Awake()
    {
        if (FindObjectsOfType(GetType()).Length > 1)
        {
           DestroyImmediate(gameObject);
        }
        else
        {
            MainThreadDispatcher.Post(_ => { }, null);
            DontDestroyOnLoad(gameObject);
            Init();
        }
    }



    private void Init()
    {
        if (m_instance)
        {
            return;
        }

        m_instance = this;

        #if UNITY_ANDROID 
        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appAndroidID);
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        RewardVideoAvailable.Value = false;
        RequestRewardBasedVideo();

        RequestInterstitial();
        #endif
        #if UNITY_IOS

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appAndroidID);
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        RewardVideoAvailable.Value = false;
        RequestRewardBasedVideo();

        RequestInterstitial();
        #endif
    }

    private void OnAllowAdChanged(bool arg0)
    {
        if (!arg0)
        {
            DestroyBanner();   
        }
    }

    private AdRequest CreateAdRequest()
    {
        var builder = new AdRequest.Builder();

        return builder.AddTestDevice("TEST_DEVICE_ID_1").AddTestDevice("TEST_DEVICE_ID_2").AddTestDevice("TEST_DEVICE_ID_3")
            .Build();
    }

    private AdPosition m_currentAdPos = AdPosition.Bottom;
    private AdSize m_currentAdSize = AdSize.SmartBanner;
    public void RequestBanner(AdPosition pos = AdPosition.Bottom, AdSize size = null)
    {
        if (!AllowAD)
            return;
        
        StopCoroutine("DelayedRequestBanner");
        Debug.Log("Banner request");

        m_currentAdPos = pos;
        m_currentAdSize = size;

        string adUnitId = null;

#if UNITY_ANDROID
        adUnitId = bannerAndroidID;
#elif UNITY_IOS
		adUnitId = bannerIOSID;
#endif
       
        if (bannerView != null)
        {
            bannerView.OnAdLoaded -= HandleAdLoaded;
            bannerView.OnAdFailedToLoad -= HandleAdFailedToLoad;
            bannerView.OnAdOpening -= HandleAdOpened;
            bannerView.OnAdClosed -= HandleAdClosed;
            bannerView.OnAdLeavingApplication -= HandleAdLeftApplication;


            bannerView.Destroy();
            bannerView = null;
        }

        bannerView = new BannerView(adUnitId, size != null ? size : AdSize.SmartBanner, pos);
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdOpening += HandleAdOpened;
        bannerView.OnAdClosed += HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
        bannerView.LoadAd(CreateAdRequest());
    }

    public void ShowBanner()
    {
        bannerView?.Show();
    }

    public void HideBanner()
    {
        bannerView?.Hide();
    }

    public Vector2 GetBannerSizeInPixels()
    {
        return bannerView != null
            ? new Vector2(bannerView.GetWidthInPixels(), bannerView.GetHeightInPixels())
            : Vector2.zero;
    }

    public void DestroyBanner()
    {
        if (bannerView != null)
        {
            bannerView.OnAdLoaded -= HandleAdLoaded;
            bannerView.OnAdFailedToLoad -= HandleAdFailedToLoad;
            bannerView.OnAdOpening -= HandleAdOpened;
            bannerView.OnAdClosed -= HandleAdClosed;
            bannerView.OnAdLeavingApplication -= HandleAdLeftApplication;
            bannerView.Destroy();
            bannerView = null;
        }
    }

    #region Banner callback handlers

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:Banner:Loaded");
        MonoBehaviour.print("HandleAdLoaded event received");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:Banner:FailedToLoad");
        StartCoroutine("DelayedRequestBanner");
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    private IEnumerator DelayedRequestBanner()
    {
        if (bannerView == null)
            yield break;
        yield return new WaitForSecondsRealtime(60);
        RequestBanner(m_currentAdPos, m_currentAdSize);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:Banner:Closed");
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");
    }

    #endregion

    // Interstitial

    public bool InterstitialLoaded => interstitial != null && interstitial.IsLoaded();

    public void RequestInterstitial()
    {
        if (!AllowAD)
            return;

        string adUnitId;

#if UNITY_ANDROID
        adUnitId = interstitialAndroidID;
#else
        adUnitId = interstitialIOSID;
#endif

        // Initialize an InterstitialAd.
        if (interstitial != null)
        {
            interstitial.OnAdLoaded -= HandleInterstitialLoaded;
            interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
            interstitial.OnAdOpening -= HandleInterstitialOpened;
            interstitial.OnAdClosed -= HandleInterstitialClosed;
            interstitial.OnAdLeavingApplication -= HandleInterstitialLeftApplication;
            interstitial.Destroy();
            interstitial = null;
        }

        interstitial = new InterstitialAd(adUnitId);
        // Register for ad events.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        // Load an interstitial ad.
        interstitial.LoadAd(CreateAdRequest());


    }

    public void ShowInterstitial(Action onClosed = null)
    {
        if (!AllowAD || interstitial == null || Application.isEditor)
        {
            onClosed?.Invoke();
            return;
        }
        if (interstitial.IsLoaded())
        {
            OnInterstitialClosed = onClosed;
            interstitial.Show();
        }
        else
        {
            onClosed?.Invoke();
            MonoBehaviour.print("Interstitial is not ready yet");
        }
    }

    #region Interstitial callback handlers

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:Interstitial:Loaded");
        MonoBehaviour.print("HandleInterstitialLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:Interstitial:FailedToLoad");
        Invoke("RequestInterstitial", 15); // don't spam if no fill
        MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:Interstitial:Opened");
        Facebook.Unity.FB.LogAppEvent("ad_shown_interstitial");
        MonoBehaviour.print("HandleInterstitialOpened event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:Interstitial:Closed");
        RequestInterstitial();
        OnInterstitialClosed?.Invoke();
        MonoBehaviour.print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received");
    }

    #endregion

    private void RequestRewardBasedVideo()
    {

        string adUnitId;
        #if UNITY_ANDROID
        adUnitId = rewardVideoAndroidID;
        #else
        adUnitId = rewardVideoIOSID;
        #endif
        RewardVideoAvailable.Value = false;
        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitId);
    }

    public void ShowRewardBasedVideo(System.Action callback = null)
    {
        if (Application.isEditor && callback != null)
            callback();
        
        if (rewardBasedVideo.IsLoaded())
        {
            OnVideoRewardedCallback = callback;
            rewardBasedVideo.Show();
        }
        else
        {
            MonoBehaviour.print("Reward based video ad is not ready yet");
        }
    }

    #region RewardBasedVideo callback handlers

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        MainThreadDispatcher.Post(_ =>
        {
            RewardVideoAvailable.Value = true;
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:RewardBased:Loaded");
        },
        null);
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MainThreadDispatcher.Post(_ =>
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:RewardBased:FailedToLoad");
            Invoke("RequestRewardBasedVideo", 10);
        }, null);

    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        MainThreadDispatcher.Post(_ =>
        {
            Facebook.Unity.FB.LogAppEvent("rewarded_shown");
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:RewardBased:Opened");
            OnVideoRewardOpened?.Invoke();
            RewardVideoAvailable.Value = false;
        }, null);
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        MainThreadDispatcher.Post(_ =>
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:RewardBased:Closed");
            RequestRewardBasedVideo();
            OnVideoRewardClosed?.Invoke();
        }, null);

    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        MainThreadDispatcher.Post(_ =>
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD:RewardBased:Rewarded");
            RequestRewardBasedVideo();

            OnVideoRewarded?.Invoke();
            if (OnVideoRewardedCallback != null)
            {
                OnVideoRewardedCallback();
                OnVideoRewardedCallback = null;
            }
        }, null);

    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }

    

    #endregion
}
