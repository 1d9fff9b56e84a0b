/*
 * Wraps one AdMob interstitial made by Create. Each event's add and remove go straight to the SDK
 * object's event, and the three methods load, show and destroy that same object. Create has to
 * come first: until then interstitial is null, and subscribing or calling any method would throw.
 */
using System;

using GoogleMobileAds.Api;

/// <summary>
/// The game's wrapper of one AdMob interstitial; each call and event is passed on to the SDK's.
/// </summary>
public class AdMobAds
{
    private InterstitialAd interstitial;

    public event EventHandler<EventArgs> OnAdLoaded
    {
        add { interstitial.OnAdLoaded += value; }
        remove { interstitial.OnAdLoaded -= value; }
    }

    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad
    {
        add { interstitial.OnAdFailedToLoad += value; }
        remove { interstitial.OnAdFailedToLoad -= value; }
    }

    public event EventHandler<EventArgs> OnAdOpening
    {
        add { interstitial.OnAdOpening += value; }
        remove { interstitial.OnAdOpening -= value; }
    }

    public event EventHandler<EventArgs> OnAdClosed
    {
        add { interstitial.OnAdClosed += value; }
        remove { interstitial.OnAdClosed -= value; }
    }

    /// <summary>
    /// This is the only place interstitial is set; an AdMobAds made with new keeps it null.
    /// </summary>
    public static AdMobAds Create(string adUnitId)
    {
        AdMobAds ads = new AdMobAds();
        ads.interstitial = new InterstitialAd(adUnitId);
        return ads;
    }

    public void requestAdmobAd()
    {
        interstitial.LoadAd(new AdRequest());
    }

    public void showAdmobAd()
    {
        interstitial.Show();
    }

    public void destroyAdMobAd()
    {
        interstitial.Destroy();
    }
}
