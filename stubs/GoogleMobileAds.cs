// Stand-in for the AdMob SDK's interstitial (GoogleMobileAds.Api): a load succeeds for an ad unit
// id and fails with no fill for an empty one; Show opens the ad and the player closes it at once.
// It serves no ads.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class AdRequest
    {
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        private string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("AdMob LoadAd(" + adUnitId + ")");
            if (string.IsNullOrEmpty(adUnitId))
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
            else
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            Debug.Log("AdMob Show(" + adUnitId + ")");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            Debug.Log("AdMob Destroy(" + adUnitId + ")");
        }
    }
}
