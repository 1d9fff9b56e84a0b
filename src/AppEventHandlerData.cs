/*
 * Holds the game's store, leaderboard, achievement, version and notification settings in a
 * ScriptableObject asset, shared through the lazily loaded Instance. AppEventHandler reads the
 * product lists and leaderboard data from it to register purchases, restore owned items and unlock
 * achievements. The platform-named properties return the Android fields, and the notification
 * arrays are private and read only through their properties.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "AppEventHandlerData", menuName = "Template/AppEventHandlerData", order = 1)]
[ExecuteInEditMode]
public class AppEventHandlerData : ScriptableObject
{
    #region Shop Config
    public ProductData unlockAllProduct;
    public ProductData noAdsProduct;
    /// <summary>
    /// Array order defines player indices, because AppEventHandler passes the position of a
    /// matching entry to EventManager.OnUnlockPlayer. The four-element default only sizes the array
    /// until the asset supplies its own.
    /// </summary>
    public PlayerData[] playerProducts = new PlayerData[4];
    #endregion

    #region Auto-Config
    public Texture2D[] dummyIconsCrossPromotion;

    #endregion

    #region Auto-Generated Code
    [Header("Hay que configurar este campo antes de auto-configurar el juego.")]
    public string codeGame = "D030";

    #endregion

    #region iOS Settings
    public Account accountiOS = Account.Wellanor;

    #endregion

    #region Android Settings
    public Account accountAndroid = Account.Wellanor;
    #endregion

    #region Look at the right! You are in the old settings area!
    public Account account
    {
        get
        {
            return accountAndroid;
        }
    }
    #endregion

    #region Version Control
    public string bundleVersionFree = "1.0.0";
    public string bundleVersionFull = "1.0.0";
    public string bundleVersionAndroid = "1.0.0";
    public int bundleVersionCodeAndroid = 1;
    #endregion

    #region Bundle Control
    public string bundleIdFree = "com.Car.Speed.Racing.CSR";
    public string bundleIdFull = "com.Car.Speed.Racing.CSR";
    public string bundleIdAndroid = "com.Car.Speed.Racing.CSR";
    #endregion

    #region Game Name Control
    public string gameNameFree = "Car Speed Racing";
    public string gameNameFull = "Car Speed Racing";
    public string gameNameAndroid = "Car Speed Racing";
    #endregion

    #region Company Name Control
    public string companyNameiOS = "AlleTro Apps S.L";
    public string companyNameAndroid = "Wellanor Games";
    #endregion

    #region Billing Control

    public string base64KeyAndroid = string.Empty;

    #endregion

    #region GameCenter Control
    public string leaderboardIdFree = "gc.topspeedrunnerfree.wellanorgames.com";
    public string leaderboardIdFull = "gc.topspeedrunnerfree.wellanorgames.com";
    public string leaderboardIdAndroid = "gc.topspeedrunnerfree.wellanorgames.com";

    /// <summary>
    /// Paired by index with AchievementPoints: OnScoreLoaded unlocks Achievements[i] when the high
    /// score reaches AchievementPoints[i].
    /// </summary>
    public string[] Achievements = new string[5]
    {
        "achievement_slow",
        "achievement_regular",
        "achievement_fast",
        "achievement_faster",
        "achievement_the_fastest"
    };

    /// <summary>
    /// Ascending high-score thresholds, one for each achievement.
    /// </summary>
    public int[] AchievementPoints = new int[5]
    {
        5000,
        15000,
        30000,
        45000,
        60000
    };

    #endregion

    #region Billing Control

    [Serializable]
    public class ProductData
    {
        public string productId;
        public string analytic;
    }

    [Serializable]
    public class PlayerData : ProductData
    {
        /// <summary>
        /// Free players are unlocked at every start, and Euros players are sold for real money and
        /// restored. Other prizes are restored only when coinsWithRestore is set.
        /// </summary>
        public PrizeType prize;
        /// <summary>
        /// Lets a player with a prize other than Euros be registered with the store and restored
        /// from it.
        /// </summary>
        public bool coinsWithRestore;
        public int coins;
        public int[] upgradeSpeedCoins;
        public int[] upgradeTurboCoins;
        public int[] upgradeComboCoins;
        public int[] upgradeHitCoins;
    }

    public enum Account
    {
        None,
        AlleTro,
        Wellanor,
        Dradarel,
        JalviTra,
    }
    #endregion

    #region LocalNotifications Control

    private int[] notificationsTime = new int[7]
    {
            172800,
            432000,
            604800,
            1296000,
            2074000,
            2592000,
            5184000
    };

    private string[] notificationsText = new string[7]
    {
        "This is crazy! What is going on?",
        "What?! Someone just beat your high score!",
        "WOOOW! There is some heavy competition, Can you handle it?!",
        "OMG! How did you do that?! Show me your skills!",
        "How is this possible?! Check out!",
        "Hey! Its time to play!",
        "OMG?! Someone just beat your high score!"
    };

    #endregion

    #region Properties

    public PlayerData[] playerProductsFullVersion = new PlayerData[4];

    #endregion

    #region Properties

    public PlayerData[] PlayerProducts
    {
        get
        {
            return playerProducts;
        }
    }

    public string Base64KeyAndroid
    {
        get
        {
            return base64KeyAndroid;
        }
    }

    public string BundleVersion
    {
        get
        {
            return bundleVersionAndroid;
        }
    }

    public string BundleId
    {
        get
        {
            return bundleIdAndroid;
        }
    }

    public string GameName
    {
        get
        {
            return gameNameAndroid;
        }
    }

    public string CompanyName
    {
        get
        {
            return companyNameAndroid;
        }
    }

    public string LeaderboardId
    {
        get
        {
            return leaderboardIdAndroid;
        }
    }

    public int[] NotificationsTime
    {
        get
        {
            return notificationsTime;
        }
    }

    public string[] NotificationsText
    {
        get
        {
            return notificationsText;
        }
    }
    #endregion

    /// <summary>
    /// Decides how a player is unlocked, as used by AppEventHandler.Start and UnlockProducts.
    /// </summary>
    public enum PrizeType
    {
        Free,
        Coins,
        Euros,
    }

    private AppEventHandlerData()
    {
    }

    private static AppEventHandlerData instance = null;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static AppEventHandlerData Instance
    {
        // Loads the AppEventHandlerData asset from Resources on first use. If none exists, it
        // falls back to a new instance with the field defaults, which is cached so the load is not
        // retried.
        get
        {
            if (instance == null)
            {
                instance = Resources.Load("AppEventHandlerData") as AppEventHandlerData;
                if (instance == null)
                {
                    instance = CreateInstance<AppEventHandlerData>();
                }
            }
            return instance;
        }
    }
}
