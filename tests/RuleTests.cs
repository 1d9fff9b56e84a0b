/*
 * Specifies the start-up rules of the ads, sign-in and billing code by driving a scene and
 * asserting on the lines it prints. Each test class derives from Scene, so it begins with no saved
 * data, the statics reset, the platform set to Android and console output captured. Setup such as
 * purchases, saved values and event handlers goes in before Start, which adds the components and
 * runs the first frame. Assertions then count printed lines by prefix or run further frames with
 * FrameOf until a line appears.
 */
using AlleTro;
using UnityEngine;
using Xunit;

/// <summary>
/// The start-up ad's branches: the frame of its decision and what it shows.
/// </summary>
public class StartUpAdTests : Scene
{
    [Fact]
    public void FailedLoadFallsBackToTheHeyzapInterstitial()
    {
        // With the premium ad unit cleared, the start-up ad is expected to destroy the premium ad
        // once, never show it, and show the interstitial instead.
        AdsManagerData.Instance.android_admobPremiumAdUnit = string.Empty;
        Start();

        Assert.Equal(1, Count("AdMob Destroy("));
        // FrameOf checks the log before running each frame, so 3 means the line was printed during
        // the third frame overall, two frames after the one Start ran.
        Assert.Equal(3, FrameOf("Bridge.showHZInterstitialAd(main-menu)", 40));
        Assert.Equal(0, Count("AdMob Show("));
    }

    [Fact]
    public void LoadIgnoredWithNoAdsWaitsForTheTimeout()
    {
        Bridge.MarkPurchased("no_ads");
        Start();
        // This confirms that with no_ads owned the load reports nothing, so the refund below lifts
        // the block while the decision is still waiting.
        Assert.Equal(0, Count("OnAdLoaded True"));
        EventManager.OnRefundNoAds();

        // Frame 33 is thirty frames later than the failed-load path, so the refund alone does not
        // end the wait.
        Assert.Equal(33, FrameOf("Bridge.showHZInterstitialAd(main-menu)", 40));
    }

    [Fact]
    public void CheckPurchasesEndsTheWait()
    {
        Bridge.MarkPurchased("no_ads");
        Start();
        EventManager.OnRefundNoAds();
        // Setting the flag after the refund lets the interstitial come on frame 3 again, as in the
        // failed-load case.
        AppEventHandler.CheckPurchases = true;

        Assert.Equal(3, FrameOf("Bridge.showHZInterstitialAd(main-menu)", 40));
    }

    [Fact]
    public void NoAdsShowsNothing()
    {
        Bridge.MarkPurchased("no_ads");
        Start();

        // A result of 0 means no interstitial line was printed within all 40 frames.
        Assert.Equal(0, FrameOf("Bridge.showHZInterstitialAd(", 40));
        Assert.Equal(0, Count("AdMob Show("));
    }

    [Fact]
    public void OffDeviceDoesNothing()
    {
        // The constructor sets Android, so the platform is overridden here, before Start.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Start();

        Assert.Equal(0, FrameOf("AdMob", 40));
        Assert.Equal(0, Count("Bridge.startHeyzapAds("));
        Assert.Equal(0, Count("Bridge.fetch"));
    }

    [Theory]
    [InlineData(true, 6)]
    [InlineData(false, 3)]
    public void CarouselShownDelaysThePremiumAdUntilItCloses(bool showOnStart, int frame)
    {
        // Start runs its setup actions before adding the other components, so the carousel sits on
        // the scene ahead of them; with it showing, the premium ad moves from frame 3 to frame 6.
        Start(scene => scene.AddComponent<CarouselPromotionsViewController>().showOnStart = showOnStart);

        Assert.Equal(frame, FrameOf("AdMob Show(", 40));
    }
}

public class InterstitialTests : Scene
{
    [Theory]
    [InlineData(RuntimePlatform.LinuxPlayer, false)]
    [InlineData(RuntimePlatform.Android, true)]
    public void ShowPromotionNeedsADeviceAndNoNoAds(RuntimePlatform platform, bool noAds)
    {
        Application.platform = platform;
        // An interstitial is fetched before Start, so in both cases an ad is available and only
        // the platform or no_ads can keep it from showing.
        Bridge.fetchHZInterstitialAd("main-menu");
        if (noAds)
        {
            Bridge.MarkPurchased("no_ads");
        }
        Start();
        // Clearing the log leaves only what ShowPromotion prints to be counted.
        ClearLog();

        AdsManager.ShowPromotion("main-menu");

        Assert.Equal(0, Count("Bridge.showHZInterstitialAd("));
    }

    [Fact]
    public void FirstHideStartsTheSignInAndFailedGivesTimeBack()
    {
        int paused = 0;
        int unpaused = 0;
        // The handlers are subscribed before Start, so the totals include every raise during
        // start-up and the listener calls below, not only the audio lines.
        EventManager.PauseAudioListener += (sender, e) => paused++;
        EventManager.UnpauseAudioListener += (sender, e) => unpaused++;
        AdsManagerData.Instance.android_admobPremiumAdUnit = string.Empty;
        Start();
        FrameOf("Bridge.showHZInterstitialAd(main-menu)", 5);
        Assert.Equal(2, Count("Bridge.initGameCenterManager()"));

        // A failed show on the score menu must restore the time scale to 1 without another sign-in
        // call or another main-menu fetch.
        Bridge.InterstitialAdDisplayListenerDelegate("show", "score-menu");
        Bridge.InterstitialAdDisplayListenerDelegate("failed", "score-menu");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(2, Count("Bridge.initGameCenterManager()"));
        Assert.Equal(2, Count("Bridge.fetchHZInterstitialAd(main-menu)"));

        Bridge.InterstitialAdDisplayListenerDelegate("audio_starting", "main-menu");
        Bridge.InterstitialAdDisplayListenerDelegate("audio_finished", "main-menu");
        Assert.Equal(3, paused);
        Assert.Equal(2, unpaused);
    }
}

public class RewardedVideoTests : Scene
{
    [Fact]
    public void NoVideoLoadedFetchesOneAndSaysSo()
    {
        int timerPaused = 0;
        EventManager.PauseSaveMeTimer += (sender, e) => timerPaused++;
        Start();

        AdsManager.ShowIncentiviced("bonus");

        // With no video loaded, the save-me timer is not paused, and a fetch and a message are
        // printed instead.
        Assert.Equal(0, timerPaused);
        Assert.Equal(1, Count("Bridge.fetchHZIncentivizedAd(bonus)"));
        Assert.Equal(1, Count("Bridge.showMessage(Video not available, "));
    }

    [Fact]
    public void DoubleCoinsSkipsTheNextEndOfRaceAdOnce()
    {
        int doubled = 0;
        EventManager.DoubleScoreCoins += (sender, e) => doubled++;
        Start();
        UIManager.Instance.OpenPanelGameplay();
        UIManager.Instance.OpenPanelScore();

        AdsManager.ShowIncentiviced("double-coins");
        Assert.Equal(1, doubled);
        // Count is cumulative, so the single score-menu interstitial at the next check is the one
        // from the first score panel; the second panel is skipped and the third shows again.
        Assert.Equal(2, Count("Bridge.fetchHZIncentivizedAd(double-coins)"));

        UIManager.Instance.OpenPanelGameplay();
        UIManager.Instance.OpenPanelScore();
        Assert.Equal(1, Count("Bridge.showHZInterstitialAd(score-menu)"));
        UIManager.Instance.OpenPanelGameplay();
        UIManager.Instance.OpenPanelScore();
        Assert.Equal(2, Count("Bridge.showHZInterstitialAd(score-menu)"));
    }

    [Theory]
    [InlineData("incentivized_result_incomplete", true, 1)]
    [InlineData("incentivized_result_incomplete", false, 0)]
    [InlineData("failed", true, 1)]
    [InlineData("failed", false, 0)]
    public void UnfinishedVideoOnTheSaveMePanelEndsTheRun(string state, bool saveMePanel, int deadEnds)
    {
        int deadEnd = 0;
        EventManager.DeadEnd += (sender, e) => deadEnd++;
        Start();
        UIManager.Instance.OpenPanelGameplay();
        if (saveMePanel)
        {
            UIManager.Instance.OpenPanelSaveMe();
        }
        else
        {
            UIManager.Instance.OpenPanelScore();
        }

        Bridge.IncentivizedAdDisplayListenerDelegate("show", "save-me");
        Bridge.IncentivizedAdDisplayListenerDelegate(state, "save-me");

        // Only the save-me panel ends the run, whether the video was incomplete or failed; the
        // time scale is back to 1 in all four cases.
        Assert.Equal(deadEnds, deadEnd);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(state == "failed" ? 1 : 0, Count("Bridge.showMessage(Video not available, "));
    }
}

public class GameCenterTests : Scene
{
    [Theory]
    [InlineData(false, 2, true)]
    [InlineData(false, 3, false)]
    [InlineData(true, 3, true)]
    public void SignInIsTriedThreeTimesUntilThePlayerHasConnected(bool connected, int attempts, bool tried)
    {
        // By the data, a player who is not connected is tried with 2 saved attempts but not with
        // 3, while a connected player is tried even at 3; each try adds one to the saved count.
        Database.SavePlayerConnected(connected);
        Database.SavePlayerConnectionAttemps(attempts);
        Start();

        Assert.Equal(tried ? 1 : 0, Count("Bridge.initGameCenterManager()"));
        Assert.Equal(tried ? attempts + 1 : attempts, Database.LoadPlayerConnectionAttemps());
    }

    [Fact]
    public void HigherServerScoreIsSavedLocally()
    {
        int updated = 0;
        EventManager.UpdateUIHighscore += (sender, e) => updated++;
        // The log is captured from construction, so anything this setup call prints counts toward
        // the final reportScore count of 1.
        Bridge.reportScore(25000, AppEventHandlerData.Instance.LeaderboardId);
        Database.SaveHighscore(20000);
        Start();

        Assert.Equal(25000, Database.LoadHighscore());
        Assert.Equal(1, updated);
        Assert.Equal(1, Count("Bridge.reportScore("));
    }
}

public class BillingTests : Scene
{
    [Fact]
    public void StoreLoadRefundsNoAdsAndRestoresUnlockAll()
    {
        int refundedNoAds = 0;
        int unlockedAll = 0;
        List<int> unlocked = new List<int>();
        EventManager.RefundNoAds += (sender, e) => refundedNoAds++;
        EventManager.UnlockAll += (sender, e) => unlockedAll++;
        EventManager.UnlockPlayer += (sender, index) => unlocked.Add(index);
        // No-ads is set and unlock_all is owned before Start, so loading the store must clear
        // no-ads, raise the refund once, and unlock only player index 0.
        EventManager.OnNoAds();
        Bridge.MarkPurchased("unlock_all");
        Start();

        Assert.False(Database.LoadNoAds());
        Assert.Equal(1, refundedNoAds);
        Assert.Equal(1, unlockedAll);
        Assert.Equal(new[] { 0 }, unlocked);
        Assert.Equal(0, Count("Bridge.logRealMoneyPurchase("));
    }

    [Theory]
    [InlineData("BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE", "Billing unavailable.")]
    [InlineData("BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED", "Item already owned.")]
    [InlineData("BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE", "An error occurred while handling your purchase. Please try again later.")]
    [InlineData("BILLING_RESPONSE_RESULT_DEVELOPER_ERROR", "An error occurred while handling your purchase. Please try again later.")]
    [InlineData("BILLING_RESPONSE_RESULT_ERROR", "An error occurred while handling your purchase. Please try again later.")]
    [InlineData("BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED", "An error occurred while handling your purchase. Please try again later.")]
    [InlineData("BILLING_RESPONSE_RESULT_USER_CANCELED", null)]
    public void FailedPurchaseShowsTheMessageOfItsError(string error, string message)
    {
        Start();
        // Clearing the log keeps start-up lines out of the count, and Buying is set so the test
        // can check that the failure clears it.
        ClearLog();
        Database.Buying = true;

        Bridge.OnTransactionComplete("failed", "no_ads", error, false);

        // When the message is null, the prefix becomes just "Bridge.showMessage(Purchase Failed,
        // ", so a cancelled purchase must print no failure message at all.
        Assert.Equal(message == null ? 0 : 1, Count("Bridge.showMessage(Purchase Failed, " + message));
        Assert.False(Database.Buying);
        Assert.False(Database.LoadNoAds());
        Assert.Equal(1, Count("Purchase finished"));
    }
}

public class QuitDialogTests : Scene
{
    [Fact]
    public void NoLeavesTheGameRunning()
    {
        Start();
        Input.keysUp.Add(KeyCode.Escape);
        // One frame processes the escape key, which opens the dialog that is answered below.
        scene.Frame(1f);

        Dialog.Current.Answer(false);

        // After the dialog is answered no, the next frame returns true and no quit line is
        // printed.
        Assert.True(scene.Frame(1f));
        Assert.Equal(0, Count("Application.Quit"));
    }
}
