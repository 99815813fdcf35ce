// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), written for this build: no ad
// network is reached; loading always succeeds and showing logs the ad and raises its events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(-1, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class AdRequest
    {
        public List<string> TestDevices { get; private set; }

        public class Builder
        {
            private readonly List<string> m_devices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                m_devices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest { TestDevices = m_devices };
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("MobileAds: initialized " + appId);
        }
    }

    public class BannerView
    {
        private readonly string m_unit;
        private readonly AdSize m_size;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            m_unit = adUnitId;
            m_size = adSize;
            Debug.Log("BannerView: " + adUnitId + " at " + position);
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("BannerView: loaded " + m_unit);
            // OnAdLoaded fires inside LoadAd, before it returns, and OnAdFailedToLoad is never
            // raised; the real SDK reports the result later, once the ad network answers.
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() { Debug.Log("BannerView: shown " + m_unit); }
        public void Hide() { Debug.Log("BannerView: hidden " + m_unit); }
        public void Destroy() { Debug.Log("BannerView: destroyed " + m_unit); }
        public float GetWidthInPixels() { return m_size.Width < 0 ? Screen.width : m_size.Width; }
        public float GetHeightInPixels() { return m_size.Height; }
    }

    /// <summary>An ad shown over the whole screen: loaded at once, no longer loaded once shown.</summary>
    public abstract class FullScreenAd
    {
        protected string m_unit;
        private bool m_loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded()
        {
            return m_loaded;
        }

        protected void Load()
        {
            m_loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!m_loaded)
                return;
            m_loaded = false;
            Debug.Log(GetType().Name + ": shown " + m_unit);
            // OnAdOpening, the Play events and OnAdClosed all fire inside Show, in that order; the
            // real SDK raises them later, as the ad opens and the user closes it.
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Play();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Play()
        {
        }

        public void Destroy()
        {
            m_loaded = false;
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId)
        {
            m_unit = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        private static RewardBasedVideoAd s_instance;

        public static RewardBasedVideoAd Instance
        {
            get { return s_instance ?? (s_instance = new RewardBasedVideoAd()); }
        }

        internal static void Reset()
        {
            s_instance = null;
        }

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            m_unit = adUnitId;
            Load();
        }

        protected override void Play()
        {
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // A fixed reward of type "reward" and amount 1 is paid on every Show; the real SDK
            // reports the ad unit's own reward, and only after the video has been watched.
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
        }
    }
}
