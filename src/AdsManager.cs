/*
 * Decides which ads the game shows and keeps the game paused and muted while one is on screen. On
 * mobile, Start prefetches the bridge's interstitial and rewarded placements, requests an AdMobAds
 * premium ad and starts the AdMobPremium coroutine. That coroutine waits for the promotions
 * carousel and for the AdMob load result, then shows either the premium ad or the main-menu
 * interstitial. The bridge display listeners and the AdMob handlers share showingAd, firstAd and
 * Time.timeScale to stop play during an ad and resume it afterwards. Rewarded results raise
 * save-me or double-coins events, and doubleCoins makes the next race end skip its interstitial.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using GoogleMobileAds.Api;
using AlleTro;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set when a double-coins reward completes and read by endRaceHandler. It is static, so the
    /// class keeps one value rather than one per component.
    /// </summary>
    private static bool doubleCoins;

    /// <summary>
    /// True while any ad is on screen. It is static so that the static ShowPromotion can refuse to
    /// open an interstitial over an ad that is already showing.
    /// </summary>
    private static bool showingAd = false;

    /// <summary>
    /// Counts the passes of the AdMobPremium loop, one per second of scaled time, and is compared
    /// against FirstAdTimeout.
    /// </summary>
    private float waitingTime;

    /// <summary>
    /// Becomes true once the promotions carousel has closed, has declined to show, or was not
    /// found; AdMobPremium waits for it.
    /// </summary>
    private bool carouselEnded;

    private bool adMobAdLoaded;

    private bool adMobAdFailed;

    private AdMobAds admobAds;

    /// <summary>
    /// Cleared after the first ad ends. The interstitial listener requests game-center init only
    /// while this is still set.
    /// </summary>
    private bool firstAd = true;

    /// <summary>
    /// Upper bound for the waiting loop in AdMobPremium, measured in loop passes of one second
    /// each.
    /// </summary>
    private float FirstAdTimeout = 30f;

    private void Awake()
    {
        EventManager.EndRace += endRaceHandler;
    }

    private void Start()
    {
        if (AppEventHandler.IsiOSorAndroid)
        {
            AlleTro.Bridge.startHeyzapAds("YOUR_HEYZAP_PUBLISHER_ID", "FLAG_NO_OPTIONS");
            // Both display listeners are registered with the bridge by name and then wired to
            // their delegates, which deliver the state strings handled below.
            AlleTro.Bridge.setDisplayListenerHeyzapAds("InterstitialAdDisplayListener");
            AlleTro.Bridge.setDisplayListenerHeyzapAds("IncentivizedAdDisplayListener");
            AlleTro.Bridge.InterstitialAdDisplayListenerDelegate += InterstitialAdDisplayListener;
            AlleTro.Bridge.IncentivizedAdDisplayListenerDelegate += IncentivizedAdDisplayListener;
            // Each placement is prefetched now so it can be shown later without waiting. The two
            // rewarded tags match the panels handled in IncentivizedAdDisplayListener.
            AlleTro.Bridge.fetchHZInterstitialAd("main-menu");
            AlleTro.Bridge.fetchHZIncentivizedAd("save-me");
            AlleTro.Bridge.fetchHZIncentivizedAd("double-coins");
            doubleCoins = false;

            // The AdMob handlers are attached before the coroutine starts and before the request
            // is made, so a load or failure reported after the request reaches the flags that
            // AdMobPremium polls.
            admobAds = AdMobAds.Create(AdsManagerData.Instance.android_admobPremiumAdUnit);
            admobAds.OnAdClosed += HandleOnAdClosed;
            admobAds.OnAdFailedToLoad += HandleOnAdFailedLoaded;
            admobAds.OnAdOpening += HandleOnAdOpened;
            admobAds.OnAdLoaded += HandleOnAdLoaded;
            StartCoroutine(AdMobPremium());
            admobAds.requestAdmobAd();

            // The carousel reports through two callbacks and either one ends the wait by setting
            // carouselEnded; a missing carousel ends the wait at once.
            CarouselPromotionsViewController carousel = FindObjectOfType<CarouselPromotionsViewController>();
            if (carousel != null)
            {
                Debug.Log(">> Carousel show");
                carousel.ShowIfMustShowOnStart(
                    showed =>
                    {
                        // A carousel that chose not to show has nothing to close, so the wait ends
                        // here instead of in the close callback.
                        if (!showed)
                        {
                            carouselEnded = true;
                            Debug.Log(">> Carousel showed false");
                        }
                    },
                    () =>
                    {
                        carouselEnded = true;
                        Debug.Log(">> Carousel closed");
                    },
                    3f);
            }
            else
            {
                carouselEnded = true;
                Debug.Log(">> Carousel null");
            }
        }
    }

    private void HandleOnAdLoaded(object sender, EventArgs args)
    {
        Debug.Log(">> HandleOnAdLoaded");
        // With no-ads saved, this flag stays false. AdMobPremium then never shows the premium ad,
        // and its loop runs until purchases are checked or the timeout passes.
        if (AppEventHandler.IsiOSorAndroid && !Database.LoadNoAds())
        {
            Debug.Log("OnAdLoaded True");
            adMobAdLoaded = true;
        }
    }

    /// <summary>
    /// Because &amp;&amp; binds before ||, the loop runs while the carousel is open or the AdMob
    /// result is still unknown. It also needs CheckPurchases false and waitingTime at most
    /// FirstAdTimeout. With the default of 30, waitingTime runs 1, 2 … 31 before 31 &lt;= 30 fails,
    /// so the wait lasts at most 31 passes plus the extra second after the loop. WaitForSeconds
    /// uses scaled time, so the wait stalls while an ad holds Time.timeScale at 0.
    /// </summary>
    private IEnumerator AdMobPremium()
    {
        while ((!carouselEnded || !adMobAdFailed && !adMobAdLoaded) && (!AppEventHandler.CheckPurchases && waitingTime <= FirstAdTimeout))
        {
            Debug.Log(">> Waiting one more second");
            waitingTime += 1f;
            Debug.Log("CheckPurchases is " + AppEventHandler.CheckPurchases);
            Debug.Log("Waiting time is " + waitingTime);
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(1f);

        Debug.Log("LoadNoAds is " + Database.LoadNoAds());
        Debug.Log("CheckPurchases is " + AppEventHandler.CheckPurchases);
        if (!Database.LoadNoAds())
        {
            // A loaded AdMob ad wins. Otherwise, whether the load failed or the wait timed out,
            // the main-menu interstitial is tried, and ShowPromotion still blocks it while
            // showingAd is set.
            if (adMobAdLoaded)
            {
                showingAd = true;
                Debug.Log("Showing AdmobPremium");
                showAdMobPremium();
            }
            else
            {
                ShowPromotion("main-menu", false);
            }
        }
    }

    /// <summary>
    /// On failure the ad object is released and all four handlers are detached, so it reports
    /// nothing further. adMobAdFailed lets AdMobPremium stop waiting once the carousel has ended.
    /// </summary>
    private void HandleOnAdFailedLoaded(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(">> HandleOnAdFailed");
        adMobAdFailed = true;
        admobAds.destroyAdMobAd();
        admobAds.OnAdClosed -= HandleOnAdClosed;
        admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
        admobAds.OnAdLoaded -= HandleOnAdLoaded;
        admobAds.OnAdOpening -= HandleOnAdOpened;
    }

    /// <summary>
    /// Pauses the game's audio while the AdMob ad is open, but only when sound is enabled;
    /// HandleOnAdClosed undoes this under the same check.
    /// </summary>
    private void HandleOnAdOpened(object sender, EventArgs args)
    {
        if (Database.LoadSound())
        {
            EventManager.OnPauseAudioListener();
        }
    }

    /// <summary>
    /// Runs when the premium ad is dismissed. It requests game-center init, clears firstAd and
    /// showingAd, and releases the ad object and its handlers the same way as on failure.
    /// </summary>
    private void HandleOnAdClosed(object sender, EventArgs args)
    {
        EventManager.OnInitGameCenter();
        firstAd = false;
        showingAd = false;
        admobAds.destroyAdMobAd();
        admobAds.OnAdClosed -= HandleOnAdClosed;
        admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
        admobAds.OnAdLoaded -= HandleOnAdLoaded;
        admobAds.OnAdOpening -= HandleOnAdOpened;
        if (Database.LoadSound())
        {
            EventManager.OnUnpauseAudioListener();
        }
    }

    /// <summary>
    /// A completed double-coins reward sets doubleCoins, so this race end skips the score-menu
    /// interstitial. The flag is cleared in both cases, so only that one race end is skipped.
    /// </summary>
    private void endRaceHandler(object sender, EventArgs e)
    {
        if (!doubleCoins)
        {
            ShowPromotion("score-menu", false);
        }
        doubleCoins = false;
    }

    private void showAdMobPremium()
    {
        // The analytics label gets an _ftue suffix until the first race is done, for example
        // main-menu_ftue.
        AlleTro.Bridge.logEventGoogleAnalytics("Ads", "Show Static", "main-menu" + (Database.IsFirstRaceDone() ? string.Empty : "_ftue"));
        admobAds.showAdmobAd();
    }

    private void OnApplicationDidBecomeActive()
    {
    }

    /// <summary>
    /// Waits four scaled seconds, then asks for the main-menu interstitial under ShowPromotion's
    /// usual checks.
    /// </summary>
    private IEnumerator showPromotionDelayed()
    {
        Debug.Log(">> showPromotionDelayed");
        yield return new WaitForSeconds(4f);
        ShowPromotion("main-menu", false);
    }

    /// <summary>
    /// Shows the interstitial for tag only on mobile, only without saved no-ads and only when no
    /// other ad is showing; otherwise the call does nothing.
    /// </summary>
    public static void ShowPromotion(string tag, bool showBeforeTutorial = false)
    {
        if (AppEventHandler.IsiOSorAndroid && !Database.LoadNoAds() && !showingAd)
        {
            Debug.Log("Showing Promotion");
            AlleTro.Bridge.showHZInterstitialAd(tag);
        }
    }

    /// <summary>
    /// Plays the rewarded video for id when the bridge has one ready, pausing the save-me countdown
    /// first so it does not run during the video. When none is ready, it requests a new one for
    /// next time and tells the player.
    /// </summary>
    public static void ShowIncentiviced(string id)
    {
        if (AlleTro.Bridge.isAvailableHZIncentivizedAd(id))
        {
            EventManager.OnPauseSaveMeTimer();
            AlleTro.Bridge.showHZIncentivizedAd(id);
        }
        else
        {
            AlleTro.Bridge.fetchHZIncentivizedAd(id);
            AlleTro.Bridge.showMessage("Video not available", "Oops, sorry but we are out of videos. Please try again later.");
        }
    }

    private void badgeCountRequestSucceededEvent(int badgeCount)
    {
    }

    private void badgeCountRequestFailedEvent(string error)
    {
    }

    /// <summary>
    /// Handles the bridge's state strings for interstitials. show freezes scaled time and pauses
    /// audio, while hide restores both, clears showingAd and fetches the next main-menu
    /// interstitial. failed only resumes time and clears showingAd. Any other state string is
    /// ignored.
    /// </summary>
    private void InterstitialAdDisplayListener(string state, string tag)
    {
        if (state.Equals("show"))
        {
            AlleTro.Bridge.logEventGoogleAnalytics("Ads", "Show Static", tag + (Database.IsFirstRaceDone() ? string.Empty : "_ftue"));
            if (Database.LoadSound())
            {
                EventManager.OnPauseAudioListener();
            }
            showingAd = true;
            // Scaled time stops, which also holds coroutines that wait on WaitForSeconds until the
            // ad hides or fails.
            Time.timeScale = 0f;
        }
        else if (state.Equals("hide"))
        {
            // The first interstitial to finish, whether shown or failed, requests game-center init
            // and clears firstAd.
            if (firstAd)
            {
                EventManager.OnInitGameCenter();
                firstAd = false;
            }
            showingAd = false;
            if (Database.LoadSound())
            {
                EventManager.OnUnpauseAudioListener();
            }
            AlleTro.Bridge.fetchHZInterstitialAd("main-menu");
            Time.timeScale = 1f;
        }
        else if (state.Equals("failed"))
        {
            if (firstAd)
            {
                EventManager.OnInitGameCenter();
                firstAd = false;
            }
            showingAd = false;
            Time.timeScale = 1f;
        }
        else if (state.Equals("audio_starting"))
        {
            if (Database.LoadSound())
            {
                EventManager.OnPauseAudioListener();
            }
        }
        else if (state.Equals("audio_finished"))
        {
            if (Database.LoadSound())
            {
                EventManager.OnUnpauseAudioListener();
            }
        }
    }

    /// <summary>
    /// Uses the same state strings as the interstitial listener, plus the reward results. After
    /// hide, the next rewarded video is fetched for whichever panel is open: double-coins on the
    /// score panel and save-me otherwise.
    /// </summary>
    private void IncentivizedAdDisplayListener(string state, string tag)
    {
        if (state.Equals("show"))
        {
            if (Database.LoadSound())
            {
                EventManager.OnPauseAudioListener();
            }
            showingAd = true;
            Time.timeScale = 0f;
        }
        else if (state.Equals("hide"))
        {
            if (Database.LoadSound())
            {
                EventManager.OnUnpauseAudioListener();
            }
            if (UIManager.Instance.IsPanelScore())
            {
                AlleTro.Bridge.fetchHZIncentivizedAd("double-coins");
            }
            else
            {
                AlleTro.Bridge.fetchHZIncentivizedAd("save-me");
            }
            showingAd = false;
            Time.timeScale = 1f;
        }
        else if (state.Equals("failed"))
        {
            showingAd = false;
            Time.timeScale = 1f;
            AlleTro.Bridge.showMessage("Video not available", "Oops, sorry but we are out of videos. Please try again later.");
            // A failed video on the save-me panel ends the run, because no continue was granted.
            if (UIManager.Instance.IsPanelSaveMe())
            {
                EventManager.OnDeadEnd();
            }
            if (Database.LoadSound())
            {
                EventManager.OnUnpauseAudioListener();
            }
        }
        else if (state.Equals("audio_starting"))
        {
            if (Database.LoadSound())
            {
                EventManager.OnPauseAudioListener();
            }
        }
        else if (state.Equals("audio_finished"))
        {
            if (Database.LoadSound())
            {
                EventManager.OnUnpauseAudioListener();
            }
        }
        else if (state.Equals("incentivized_result_complete"))
        {
            AlleTro.Bridge.logEventGoogleAnalytics("Ads", "Show Rewarded", tag + (Database.IsFirstRaceDone() ? string.Empty : "_ftue"));
            // The reward depends on the open panel. On save-me during a run, the player continues
            // and gameplay reopens. On the score panel, the coins are doubled and doubleCoins is
            // set for endRaceHandler. Any other panel gets no reward.
            if (!GameplayData.Offgame && UIManager.Instance.IsPanelSaveMe())
            {
                EventManager.OnSaveMe(false);
                UIManager.Instance.OpenPanelGameplay();
            }
            else if (UIManager.Instance.IsPanelScore())
            {
                EventManager.OnDoubleScoreCoins();
                doubleCoins = true;
            }
            Time.timeScale = 1f;
            if (Database.LoadSound())
            {
                EventManager.OnUnpauseAudioListener();
            }
        }
        else if (state.Equals("incentivized_result_incomplete"))
        {
            // An unfinished video gives no reward, so on the save-me panel the run ends.
            if (UIManager.Instance.IsPanelSaveMe())
            {
                EventManager.OnDeadEnd();
            }
            Time.timeScale = 1f;
            if (Database.LoadSound())
            {
                EventManager.OnUnpauseAudioListener();
            }
        }
    }
}
