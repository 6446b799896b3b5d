// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAd): banners and interstitials that print
// what they show; an interstitial loads at once and closes when shown.
using System;
using UnityEngine;

/// <summary>
/// No ad network is reached in this stub: banners only print their actions, and Init does nothing.
/// </summary>
public enum GADBannerSize { BANNER, SMART_BANNER }

public class GoogleMobileAdBanner
{
    public bool ShowOnLoad { get; set; }

    public void Show() { Console.WriteLine("[ad] banner shown"); }
    public void Hide() { Console.WriteLine("[ad] banner hidden"); }
    public void Refresh() { Console.WriteLine("[ad] banner refreshed"); }
}

public static class GoogleMobileAd
{
    public static event Action OnInterstitialLoaded;
    public static event Action OnInterstitialOpened;
    public static event Action OnInterstitialClosed;

    public static void Init()
    {
    }

    /// <summary>
    /// The anchor and size are ignored here.
    /// </summary>
    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        return new GoogleMobileAdBanner();
    }

    public static void LoadInterstitialAd()
    {
        if (OnInterstitialLoaded != null)
        {
            OnInterstitialLoaded();
        }
    }

    public static void ShowInterstitialAd()
    {
        Console.WriteLine("[ad] interstitial");
        if (OnInterstitialOpened != null)
        {
            OnInterstitialOpened();
        }
        if (OnInterstitialClosed != null)
        {
            OnInterstitialClosed();
        }
    }
}
