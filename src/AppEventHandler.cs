/*
 * Sets up platform-wide services at launch and keeps their state in saved data. Awake records
 * whether the game runs on iOS or Android, enables immersive mode, registers game-center listeners
 * and starts a bounded number of connection attempts. It then registers store products and billing
 * listeners, guarded by a static flag. Billing callbacks chain from setup to product retrieval,
 * where owned products are restored, and purchase results unlock content through UnlockProducts.
 * The component also saves the database on pause and quit, merges the local high score with the
 * leaderboard, and asks for confirmation before quitting when Escape is released.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using AlleTro;

public class AppEventHandler : MonoBehaviour
{
    /// <summary>
    /// Static so that other components such as AdsManager can read it without a reference; it is
    /// set in Awake.
    /// </summary>
    private static bool isiOSorAndroid = false;

    private static bool enterBackground;

    /// <summary>
    /// Has a public setter for code elsewhere. AdsManager stops waiting for its first ad when this
    /// turns true.
    /// </summary>
    private static bool checkPurchases;

    /// <summary>
    /// Static guard that keeps initPurchases from registering products and listeners a second time,
    /// for example when another AppEventHandler awakes later.
    /// </summary>
    private static bool listenersAddedBilling = false;

    /// <summary>
    /// Limit on game-center init requests while the player has never been connected.
    /// </summary>
    private int maxConnectionAttemps = 3;

    /// <summary>
    /// Gets a value indicating whether the game runs on iOS or Android.
    /// </summary>
    /// <value><c>true</c> on iOS or Android; otherwise, <c>false</c>.</value>
    public static bool IsiOSorAndroid
    {
        get
        {
            return isiOSorAndroid;
        }
    }

    public static bool EnterBackground
    {
        get
        {
            return enterBackground;
        }
    }

    public static bool CheckPurchases
    {
        get
        {
            return checkPurchases;
        }
        set
        {
            checkPurchases = value;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Computed first in Awake so the flag is ready before any Start reads it.
        isiOSorAndroid = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;

        InitIOS();
        InitAndroid();

        EventManager.InitGameCenter += initGameCenterHandler;

        initPurchases();
    }

    /// <summary>
    /// Inits the IOS.
    /// </summary>
    private void InitIOS()
    {
    }

    /// <summary>
    /// Inits the android.
    /// </summary>
    private void InitAndroid()
    {
        AlleTro.Bridge.EnableImmersiveMode();

        // Each native event name is registered with the bridge next to the delegate that handles
        // it.
        AlleTro.Bridge.addEventListener("PLAYER_DISCONNECTED");
        AlleTro.Bridge.OnPlayerDisconnected += OnPlayerDisconnected;

        AlleTro.Bridge.addEventListener("GAME_CENTER_PLAYER_AUTHENTICATED");
        AlleTro.Bridge.addEventListener("GAME_CENTER_LEADERBOARD_SCORE_LOADED");
        AlleTro.Bridge.OnGameCenterAuth += OnGameCenterAuth;
        AlleTro.Bridge.OnScoreLoaded += OnScoreLoaded;

        initGameCenter();
    }

    private void initGameCenterHandler(object sender, EventArgs e)
    {
        initGameCenter();
    }

    /// <summary>
    /// When the bridge already reports a connected player, authentication is handled at once. Init
    /// is then requested if the player was connected before or the stored attempt count is below
    /// maxConnectionAttemps, and each request is counted and saved. For example, if the player was
    /// never connected, three calls move the count from 0 to 1, 1 to 2 and 2 to 3, and from the
    /// fourth call on nothing is requested. A stored connected flag keeps init requested on every
    /// call.
    /// </summary>
    private void initGameCenter()
    {
        if (AlleTro.Bridge.IsPlayerConnected)
        {
            OnGameCenterAuth(true);
        }

        int attempts = Database.LoadPlayerConnectionAttemps();
        if (Database.LoadPlayerConnected() || attempts < maxConnectionAttemps)
        {
            attempts++;
            Database.SavePlayerConnectionAttemps(attempts);
            // The attempt is written to disk before init is requested, so it is counted even if
            // the app ends before init finishes.
            Database.SaveToDisk();
            AlleTro.Bridge.initGameCenterManager();
        }
    }

    /// <summary>
    /// Inits the purchases.
    /// </summary>
    private void initPurchases()
    {
        if (listenersAddedBilling == true)
        {
            return;
        }

        // Only products bought with real money, or coin players that can be restored, are
        // registered. This matches the set that OnRetrieveProductsFinished checks for ownership.
        for (int i = 0; i < AppEventHandlerData.Instance.PlayerProducts.Length; i++)
        {
            if (AppEventHandlerData.Instance.PlayerProducts[i].prize == AppEventHandlerData.PrizeType.Euros || AppEventHandlerData.Instance.PlayerProducts[i].coinsWithRestore)
            {
                AlleTro.Bridge.addProduct(AppEventHandlerData.Instance.PlayerProducts[i].productId);
            }
        }
        AlleTro.Bridge.addProduct(AppEventHandlerData.Instance.unlockAllProduct.productId);
        AlleTro.Bridge.addProduct(AppEventHandlerData.Instance.noAdsProduct.productId);

        // Listeners are attached before loadStore so the setup result has a handler when it
        // arrives. The guard flag is set last.
        AlleTro.Bridge.addEventListener("ON_PRODUCT_PURCHASED");
        AlleTro.Bridge.addEventListener("ON_PRODUCT_CONSUMED");
        AlleTro.Bridge.addEventListener("ON_BILLING_SETUP_FINISHED");
        AlleTro.Bridge.OnBillingConnected += OnBillingConnected;
        AlleTro.Bridge.OnTransactionComplete += OnTransactionComplete;

        AlleTro.Bridge.loadStore();
        listenersAddedBilling = true;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        if (IsiOSorAndroid)
        {
        }
        // IAP units   
        for (int i = 0; i < AppEventHandlerData.Instance.PlayerProducts.Length; i++)
        {
            if (AppEventHandlerData.Instance.PlayerProducts[i].prize == AppEventHandlerData.PrizeType.Free)
            {
                EventManager.OnUnlockPlayer(i);
            }
        }
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="paused">If set to <c>true</c> paused.</param>
    private void OnApplicationPause(bool paused)
    {
        // Saves whenever the pause state changes, in either direction, because the paused value is
        // not checked.
        Database.SaveToDisk();
    }

    /// <summary>
    /// Raises the application did enter background event.
    /// </summary>
    private void OnApplicationDidEnterBackground()
    {
    }

    /// <summary>
    /// Raises the application will resign active event.
    /// </summary>
    private void OnApplicationWillResignActive()
    {
    }

    /// <summary>
    /// Raises the application quit event.
    /// </summary>
    private void OnApplicationQuit()
    {
        Database.SaveToDisk();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        //Quit App
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Unity also reports the Android back button as Escape, so back opens this
            // confirmation. OnQuitDialogComplete quits only when the dialog reports true.
            Dialog dialog = Dialog.Create("Quit", "Are you sure you want to quit app?", "Yes", "No");
            dialog.OnComplete += OnQuitDialogComplete;
        }
    }

    private void OnQuitDialogComplete(bool result)
    {
        if (result)
        {
            if (IsiOSorAndroid)
            {
            }
            Application.Quit();
        }
    }
    #region Game Center
    /// <summary>
    /// Determines whether this instance is player game center authenticated.
    /// </summary>
    /// <returns><c>true</c> if this instance is player game center authenticated; otherwise, <c>false</c>.</returns>
    public static bool IsPlayerGameCenterAuthenticated()
    {
        // Reads the saved connected flag rather than asking the bridge, so it reflects the last
        // auth or disconnect callback.
        return Database.LoadPlayerConnected();
    }

    /// <summary>
    /// Raises the game center auth event.
    /// </summary>
    /// <param name="resultIsSucceeded">If set to <c>true</c> result is succeeded.</param>
    private void OnGameCenterAuth(bool resultIsSucceeded)
    {
        // On success the connected flag is saved. A pending leaderboard view is shown once and its
        // flag cleared, and the player's leaderboard score is requested for merging in
        // OnScoreLoaded.
        if (resultIsSucceeded)
        {
            Database.SavePlayerConnected(true);

            if (Database.LoadShowingLeaderboard())
            {
                Database.SaveShowingLeaderboard(false);
                AlleTro.Bridge.showLeaderboard(AppEventHandlerData.Instance.LeaderboardId);
            }
            AlleTro.Bridge.loadCurrentPlayerScore(AppEventHandlerData.Instance.LeaderboardId);
        }
    }

    /// <summary>
    /// Raises the score loaded event.
    /// </summary>
    /// <param name="resultIsSucceeded">If set to <c>true</c> result is succeeded.</param>
    /// <param name="loadedScore">Loaded score.</param>
    private void OnScoreLoaded(bool resultIsSucceeded, int loadedScore)
    {
        // Merges the leaderboard score with the local high score. A higher remote score replaces
        // the local one and refreshes the UI, while a higher positive local score is reported to
        // the leaderboard. Achievements are then unlocked by index for each AchievementPoints
        // threshold the high score reaches, so Achievements needs at least as many entries. For
        // example, a high score of 32000 against 5000, 15000, 30000, 45000 and 60000 unlocks the
        // first three.
        if (resultIsSucceeded)
        {
            if (loadedScore > Database.LoadHighscore())
            {
                Database.SaveHighscore(loadedScore);
                Database.SaveToDisk();

                EventManager.OnUpdateUIHighscore();
            }
            if (Database.LoadHighscore() > 0 && Database.LoadHighscore() > loadedScore)
            {
                AlleTro.Bridge.reportScore(Database.LoadHighscore(), AppEventHandlerData.Instance.LeaderboardId);
            }
            for (int i = 0; i < AppEventHandlerData.Instance.AchievementPoints.Length; i++)
            {
                if (Database.LoadHighscore() >= AppEventHandlerData.Instance.AchievementPoints[i])
                {
                    AlleTro.Bridge.UnlockAchievement(AppEventHandlerData.Instance.Achievements[i]);
                }
            }
        }
    }

    /// <summary>
    /// Raises the player disconnected event.
    /// </summary>
    private void OnPlayerDisconnected()
    {
        // Clears the saved connected flag, so later game-center init calls fall back to the
        // attempt limit.
        Database.SavePlayerConnected(false);
        Database.SaveToDisk();
    }

    #endregion

    #region Billing

    /// <summary>
    /// Raises the transaction complete event.
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="productIdentifier">Product identifier.</param>
    /// <param name="error">Error.</param>
    /// <param name="isSuccess">If set to <c>true</c> is success.</param>
    private void OnTransactionComplete(string state, string productIdentifier, string error, bool isSuccess)
    {
        // Success goes through OnProcessingConsumeProduct, which unlocks the product, clears
        // Buying and closes the purchase UI. On failure, the known error codes show a message and
        // any other error string shows none, but Buying is cleared and the purchase UI is finished
        // in every case.
        if (isSuccess)
        {
            Debug.Log("CONSUMED");
            OnProcessingConsumeProduct(productIdentifier);
            Database.Buying = false;
        }
        else
        {
            if(error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
            {
                AlleTro.Bridge.showMessage("Purchase Failed", "Billing unavailable.");
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
            {
                AlleTro.Bridge.showMessage("Purchase Failed", "Item already owned.");
            }
            else if(
                error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE"
                || error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR"
                || error == "BILLING_RESPONSE_RESULT_ERROR"
                || error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED"
            )
            {
                AlleTro.Bridge.showMessage("Purchase Failed", "An error occurred while handling your purchase. Please try again later.");
            }

            Debug.Log("ERROR: " + error);
            Database.Buying = false;
            UIManager.Instance.FinishPurchase();
        }
    }

    /// <summary>
    /// Raises the processing consume product event.
    /// </summary>
    /// <param name="productIdentifier">Product identifier.</param>
    private void OnProcessingConsumeProduct(string productIdentifier)
    {
        UnlockProducts(productIdentifier,false);
        Database.Buying = false;
        UIManager.Instance.FinishPurchase();
    }

    /// <summary>
    /// Raises the ON billing connected event.
    /// </summary>
    /// <param name="isSuccess"></param>
    private void OnBillingConnected(bool isSuccess)
    {
        // Unsubscribes first, so only the first billing setup result is handled. On success,
        // product details are requested, and OnRetrieveProductsFinished handles the answer once in
        // the same way.
        AlleTro.Bridge.OnBillingConnected -= OnBillingConnected;
        if(isSuccess)
        {
            AlleTro.Bridge.addEventListener("ON_RETRIEVE_PRODUC_FINISHED");
            AlleTro.Bridge.OnRetrieveProductFinished += OnRetrieveProductsFinished;
            AlleTro.Bridge.RetrieveProducDetails();
        }
    }

    /// <summary>
    /// Raises the retrieve products finished event.
    /// </summary>
    /// <param name="isSuccess"></param>
    private void OnRetrieveProductsFinished(bool isSuccess)
    {
        AlleTro.Bridge.OnRetrieveProductFinished -= OnRetrieveProductsFinished;

        if (isSuccess)
        {
            Debug.Log("Retrieve successful...");
            // Each global product is either restored or revoked. An owned product unlocks without
            // analytics, and a product the store does not report as purchased raises its refund
            // event. Local state therefore follows store ownership on each successful retrieval.
            if (AlleTro.Bridge.IsProductPurchased(AppEventHandlerData.Instance.noAdsProduct.productId))
            {
                Debug.Log("NoAds already purchased - " + AppEventHandlerData.Instance.noAdsProduct.productId);
                UnlockProducts(AppEventHandlerData.Instance.noAdsProduct.productId, true);
            }
            else
            {
                Debug.Log("NoAds refunded (Not purchased)");
                EventManager.OnRefundNoAds();
            }

            if (AlleTro.Bridge.IsProductPurchased(AppEventHandlerData.Instance.unlockAllProduct.productId))
            {
                Debug.Log("UnlockAll already purchased - " + AppEventHandlerData.Instance.unlockAllProduct.productId);
                UnlockProducts(AppEventHandlerData.Instance.unlockAllProduct.productId, true);
            }
            else
            {
                Debug.Log("UnlockAll refunded (Not purchased)");
                EventManager.OnRefundUnlockAll();
            }

            // Real-money players and coinsWithRestore players are restored, as registered in
            // initPurchases.
            for (int i = 0; i < AppEventHandlerData.Instance.playerProducts.Length; i++)
            {
                if (AppEventHandlerData.Instance.playerProducts[i].prize == AppEventHandlerData.PrizeType.Euros || AppEventHandlerData.Instance.playerProducts[i].coinsWithRestore)
                {
                    if (AlleTro.Bridge.IsProductPurchased(AppEventHandlerData.Instance.playerProducts[i].productId))
                    {
                        UnlockProducts(AppEventHandlerData.Instance.playerProducts[i].productId, true);
                    }
                }
            }
        }
        else
        {
            Debug.Log("Retrieve NON successful...");
        }
    }

    /// <summary>
    /// Maps a product id to its unlock. Unlock-all and no-ads raise their own events. Any other id
    /// is matched against PlayerProducts: Euros players unlock on purchase or restore, and other
    /// players unlock only on restore when coinsWithRestore is set. isRestore also decides
    /// analytics: only new purchases are logged, with price and currency read from the bridge's
    /// product. The database is saved at the end in every branch.
    /// </summary>
    private void UnlockProducts(string productIdentifier, bool isRestore)
    {
        AlleTro.ProductTemplate product = AlleTro.Bridge.GetProductById(productIdentifier);

        if (productIdentifier == AppEventHandlerData.Instance.unlockAllProduct.productId)
        {
            EventManager.OnUnlockAll();
            if (!isRestore)
            {
                AlleTro.Bridge.logRealMoneyPurchase(AppEventHandlerData.Instance.unlockAllProduct.analytic, 1, "Main Menu", product.GetPrice(), product.GetCurrencyCode());
            }
        }
        else if (productIdentifier == AppEventHandlerData.Instance.noAdsProduct.productId)
        {
            EventManager.OnNoAds();
            if (!isRestore)
            {
                AlleTro.Bridge.logRealMoneyPurchase(AppEventHandlerData.Instance.noAdsProduct.analytic, 1, "Main Menu", product.GetPrice(), product.GetCurrencyCode());
            }
        }
        else
        {
            // unlockedIndex picks the player entry whose analytics label goes into the purchase
            // log.
            int unlockedIndex = 0;
            for (int i = 0; i < AppEventHandlerData.Instance.PlayerProducts.Length; i++)
            {
                if (AppEventHandlerData.Instance.PlayerProducts[i].productId == productIdentifier)
                {
                    if (AppEventHandlerData.Instance.PlayerProducts[i].prize == AppEventHandlerData.PrizeType.Euros)
                    {
                        EventManager.OnUnlockPlayer(i);
                        unlockedIndex = i;
                    }
                    else if (isRestore)
                    {
                        if (AppEventHandlerData.Instance.PlayerProducts[i].coinsWithRestore)
                        {
                            EventManager.OnUnlockPlayer(i);
                            unlockedIndex = i;
                        }
                    }
                }
            }
            if (!isRestore)
            {
                AlleTro.Bridge.logRealMoneyPurchase(AppEventHandlerData.Instance.PlayerProducts[unlockedIndex].analytic, 1, "Main Menu", product.GetPrice(), product.GetCurrencyCode());
            }
        }
        Database.SaveToDisk();
    }

    #endregion
}
