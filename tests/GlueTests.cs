/*
 * Drives the game's glue through the scene the example builds, with the stubs answering for the
 * device. Bridge and the AdMob stub fire their callbacks inside the call, so most flows finish
 * within Start or one call. Count matches logged lines, which for Bridge are the call name and its
 * arguments joined by a comma and a space. Where only the device or the player acts, a test
 * invokes Bridge's delegates or answers Dialog.Current itself.
 */
using AlleTro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the game's glue does, through the scene as the example builds it.
/// </summary>
public class GlueTests : Scene
{
    [Fact]
    public void StartUpSignsInRegistersBillingOnceAndUnlocksFreePlayers()
    {
        List<int> unlocked = new List<int>();
        EventManager.UnlockPlayer += (sender, index) => unlocked.Add(index);
        // Start runs twice: immersive mode is asked for each time, the store products and
        // loadStore only once, and the free player in slot 0 is unlocked on each start.
        Start();
        Start();

        Assert.True(AppEventHandler.IsiOSorAndroid);
        Assert.Equal(2, Count("Bridge.EnableImmersiveMode()"));
        Assert.Equal(1, Count("Bridge.addProduct(player_euros)"));
        Assert.Equal(1, Count("Bridge.addProduct(player_coins_restore)"));
        Assert.Equal(0, Count("Bridge.addProduct(player_coins)"));
        Assert.Equal(1, Count("Bridge.addProduct(unlock_all)"));
        Assert.Equal(1, Count("Bridge.addProduct(no_ads)"));
        Assert.Equal(1, Count("Bridge.loadStore()"));
        Assert.Equal(new[] { 0, 0 }, unlocked);
    }

    [Fact]
    public void StartUpAdShowsThePremiumAdAfterItLoads()
    {
        Start();

        Assert.Equal(1, Count("Bridge.fetchHZInterstitialAd(main-menu)"));
        Assert.Equal(1, Count("Bridge.fetchHZIncentivizedAd(save-me)"));
        Assert.Equal(1, Count("Bridge.fetchHZIncentivizedAd(double-coins)"));
        // The premium AdMob ad is expected at frame 3, while the main-menu Heyzap interstitial is
        // never shown on this path.
        Assert.Equal(3, FrameOf("AdMob Show(", 40));
        Assert.Equal(1, Count("Bridge.logEventGoogleAnalytics(Ads, Show Static, main-menu_ftue)"));
        Assert.Equal(0, Count("Bridge.showHZInterstitialAd(main-menu)"));
    }

    [Fact]
    public void PremiumAdPausesAudioAndSignsInAgainWhenClosed()
    {
        int paused = 0;
        int unpaused = 0;
        EventManager.PauseAudioListener += (sender, e) => paused++;
        EventManager.UnpauseAudioListener += (sender, e) => unpaused++;
        Start();
        Assert.Equal(1, Count("Bridge.initGameCenterManager()"));

        // The AdMob stub's Show raises opening and then closed at once, so by the destroy, audio
        // has paused and unpaused once and sign-in has been asked for again.
        FrameOf("AdMob Destroy(", 5);

        Assert.Equal(1, paused);
        Assert.Equal(1, unpaused);
        Assert.Equal(2, Count("Bridge.initGameCenterManager()"));
    }

    [Fact]
    public void InterstitialFreezesTheGameWhileShown()
    {
        Start();
        FrameOf("Bridge.fetchHZInterstitialAd(main-menu)", 5);
        float timeScaleShown = -1f;
        EventManager.PauseAudioListener += (sender, e) => timeScaleShown = Time.timeScale;
        EventManager.UnpauseAudioListener += (sender, e) => timeScaleShown = Time.timeScale;

        // Raises show without hide, which showHZInterstitialAd would send together, so the frozen
        // state can be checked in between. At timeScale 0 the stub's frames also stop counting
        // down coroutine waits.
        Bridge.InterstitialAdDisplayListenerDelegate("show", "main-menu");
        AdsManager.ShowPromotion("main-menu");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0, Count("Bridge.showHZInterstitialAd(main-menu)"));
        Assert.Equal(1, Count("Bridge.logEventGoogleAnalytics(Ads, Show Static, main-menu_ftue)"));

        ClearLog();
        Bridge.InterstitialAdDisplayListenerDelegate("hide", "main-menu");
        // timeScale was still 0 when the unpause handler ran, so audio resumes before the game
        // clock does.
        Assert.Equal(0f, timeScaleShown);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, Count("Bridge.fetchHZInterstitialAd(main-menu)"));
        AdsManager.ShowPromotion("main-menu");
        Assert.Equal(1, Count("Bridge.showHZInterstitialAd(main-menu)"));
    }

    [Fact]
    public void EndOfRaceShowsTheScoreMenuInterstitial()
    {
        Start();
        UIManager.Instance.OpenPanelGameplay();
        // OpenPanelScore reaches EventManager.OnEndRace, which saves the first race as done; the
        // score-menu interstitial is shown on the same path.
        UIManager.Instance.OpenPanelScore();

        Assert.Equal(1, Count("Bridge.showHZInterstitialAd(score-menu)"));
        Assert.Equal(1, Count("Bridge.logEventGoogleAnalytics(Ads, Show Static, score-menu_ftue)"));
        Assert.True(Database.IsFirstRaceDone());
    }

    [Fact]
    public void RewardedVideoSavesThePlayerOnTheSaveMePanel()
    {
        int timerPaused = 0;
        List<bool> savedMe = new List<bool>();
        EventManager.PauseSaveMeTimer += (sender, e) => timerPaused++;
        EventManager.SaveMe += (sender, value) => savedMe.Add(value);
        Start();
        UIManager.Instance.OpenPanelGameplay();
        UIManager.Instance.OpenPanelSaveMe();

        // The stub sends show, incentivized_result_complete and hide in that order. Afterwards the
        // save-me timer has paused once, SaveMe got false, the panel has left save-me, a new video
        // is fetched and timeScale is back at 1.
        AdsManager.ShowIncentiviced("save-me");

        Assert.Equal(1, timerPaused);
        Assert.Equal(new[] { false }, savedMe);
        Assert.False(UIManager.Instance.IsPanelSaveMe());
        Assert.Equal(2, Count("Bridge.fetchHZIncentivizedAd(save-me)"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SignInSavesTheConnectionAndShowsAnAskedLeaderboard()
    {
        // Set before Start, so the sign-in, which the stub reports as successful at once, finds
        // the leaderboard request waiting, opens it and clears the flag.
        Database.SaveShowingLeaderboard(true);
        Start();

        Assert.True(AppEventHandler.IsPlayerGameCenterAuthenticated());
        Assert.Equal(1, Database.LoadPlayerConnectionAttemps());
        Assert.Equal(1, Count("Bridge.showLeaderboard(" + AppEventHandlerData.Instance.LeaderboardId + ")"));
        Assert.False(Database.LoadShowingLeaderboard());

        Bridge.OnPlayerDisconnected();
        Assert.False(AppEventHandler.IsPlayerGameCenterAuthenticated());
    }

    [Fact]
    public void ScoreSyncReportsTheLocalHighscoreAndUnlocksAchievements()
    {
        Database.SaveHighscore(20000);
        Start();

        string leaderboard = AppEventHandlerData.Instance.LeaderboardId;
        Assert.Equal(1, Count("Bridge.reportScore(20000, " + leaderboard + ")"));
        Assert.Equal(1, Count("Bridge.UnlockAchievement(achievement_slow)"));
        Assert.Equal(1, Count("Bridge.UnlockAchievement(achievement_regular)"));
        Assert.Equal(0, Count("Bridge.UnlockAchievement(achievement_fast)"));
    }

    [Fact]
    public void StoreLoadRestoresBoughtProducts()
    {
        // These are bought in the stub's store account before start, so loading the store restores
        // them. No Ads is saved, the unbought Unlock All is refunded, slots 2 and 3 and then free
        // slot 0 are unlocked, and no real-money purchase is logged.
        Bridge.MarkPurchased("no_ads");
        Bridge.MarkPurchased("player_euros");
        Bridge.MarkPurchased("player_coins_restore");
        List<int> unlocked = new List<int>();
        int refundedUnlockAll = 0;
        EventManager.UnlockPlayer += (sender, index) => unlocked.Add(index);
        EventManager.RefundUnlockAll += (sender, e) => refundedUnlockAll++;
        Start();

        Assert.True(Database.LoadNoAds());
        Assert.Equal(1, refundedUnlockAll);
        Assert.Equal(new[] { 2, 3, 0 }, unlocked);
        Assert.Equal(0, Count("Bridge.logRealMoneyPurchase("));
    }

    [Fact]
    public void PurchaseUnlocksTheProductAndLogsItsPrice()
    {
        List<int> unlocked = new List<int>();
        int unlockedAll = 0;
        EventManager.UnlockPlayer += (sender, index) => unlocked.Add(index);
        EventManager.UnlockAll += (sender, e) => unlockedAll++;
        Start();
        unlocked.Clear();

        foreach (string product in new[] { "player_euros", "unlock_all", "no_ads" })
        {
            Database.Buying = true;
            Bridge.OnTransactionComplete("purchased", product, null, true);
            Assert.False(Database.Buying);
        }

        Assert.Equal(new[] { 3 }, unlocked);
        Assert.Equal(1, unlockedAll);
        Assert.True(Database.LoadNoAds());
        // 0.99 and EUR come from the fixed listing the stub's addProduct gives every product.
        Assert.Equal(1, Count("Bridge.logRealMoneyPurchase(Player Euros, 1, Main Menu, 0.99, EUR)"));
        Assert.Equal(1, Count("Bridge.logRealMoneyPurchase(Unlock All, 1, Main Menu, 0.99, EUR)"));
        Assert.Equal(1, Count("Bridge.logRealMoneyPurchase(No Ads, 1, Main Menu, 0.99, EUR)"));
        Assert.Equal(3, Count("Purchase finished"));
        // OnNoAds only sets the value in PlayerPrefs, so it holds in a new process only if the
        // purchase path also wrote PlayerPrefs to disk.
        NewProcess();
        Assert.True(Database.LoadNoAds());
    }

    [Fact]
    public void PauseWritesTheDatabaseForTheNextStart()
    {
        Start();
        Database.SaveHighscore(12345);
        // The pause message must write PlayerPrefs to disk, since SaveHighscore alone only changes
        // them in memory.
        scene.SendMessage("OnApplicationPause", true);

        NewProcess();
        Assert.Equal(12345, Database.LoadHighscore());
    }

    [Fact]
    public void EscapeAsksToQuitAndYesQuits()
    {
        Start();
        FrameOf("AdMob Destroy(", 5);
        Database.SaveHighscore(12345);
        Input.keysUp.Add(KeyCode.Escape);
        // Input.keysUp is cleared after this frame's Update, so Escape counts for this one frame;
        // that frame opens the dialog and still returns true.
        Assert.True(scene.Frame(1f));
        Assert.Equal(1, Count("Dialog Quit: Are you sure you want to quit app? [Yes] [No]"));

        Dialog.Current.Answer(true);
        // Answering yes leads to Application.Quit, so the next frame sends OnApplicationQuit and
        // returns false; the highscore still reaches the next process.
        Assert.False(scene.Frame(1f));
        NewProcess();
        Assert.Equal(12345, Database.LoadHighscore());
    }

    [Fact]
    public void SettingsAssetsLoadFromResources()
    {
        // Slot 0 is free and slot 3 is bought for money. The premium ad unit must be non-empty,
        // because the AdMob stub fails a load with no fill for an empty id.
        AppEventHandlerData.PlayerData[] players = AppEventHandlerData.Instance.PlayerProducts;

        Assert.Equal("no_ads", AppEventHandlerData.Instance.noAdsProduct.productId);
        Assert.Equal("unlock_all", AppEventHandlerData.Instance.unlockAllProduct.productId);
        Assert.Equal(new[] { AppEventHandlerData.PrizeType.Free, AppEventHandlerData.PrizeType.Coins, AppEventHandlerData.PrizeType.Coins, AppEventHandlerData.PrizeType.Euros }, players.Select(player => player.prize));
        Assert.True(players[2].coinsWithRestore);
        Assert.NotEmpty(AdsManagerData.Instance.android_admobPremiumAdUnit);
    }
}
