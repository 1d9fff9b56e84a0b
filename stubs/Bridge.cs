// Stand-in for the maker's native bridge (AlleTro.Bridge and ProductTemplate): Heyzap ads,
// analytics, Game Center sign-in and leaderboard, in-app billing and native messages. It is not
// the device's service: it prints each call and answers from what it was told before; what only
// the device or the player does, a test drives through the callbacks below.
using UnityEngine;

namespace AlleTro
{
    public static class Bridge
    {
        public static Action<string, string> InterstitialAdDisplayListenerDelegate;
        public static Action<string, string> IncentivizedAdDisplayListenerDelegate;
        public static Action OnPlayerDisconnected;
        public static Action<bool> OnGameCenterAuth;
        public static Action<bool, int> OnScoreLoaded;
        public static Action<bool> OnBillingConnected;
        public static Action<bool> OnRetrieveProductFinished;
        public static Action<string, string, string, bool> OnTransactionComplete;

        public static bool IsPlayerConnected;

        private static bool interstitialLoaded;
        private static HashSet<string> videos = new HashSet<string>();
        private static Dictionary<string, int> bestScores = new Dictionary<string, int>();
        private static Dictionary<string, ProductTemplate> products = new Dictionary<string, ProductTemplate>();
        private static HashSet<string> purchased = new HashSet<string>();

        private static void Log(string call, params object[] args)
        {
            Debug.Log("Bridge." + call + "(" + string.Join(", ", args) + ")");
        }

        public static void startHeyzapAds(string publisherId, string options)
        {
            Log("startHeyzapAds", publisherId, options);
        }

        public static void setDisplayListenerHeyzapAds(string listener)
        {
            Log("setDisplayListenerHeyzapAds", listener);
        }

        public static void fetchHZInterstitialAd(string tag)
        {
            Log("fetchHZInterstitialAd", tag);
            interstitialLoaded = true;
        }

        public static void fetchHZIncentivizedAd(string tag)
        {
            Log("fetchHZIncentivizedAd", tag);
            videos.Add(tag);
        }

        /// <summary>
        /// Shows the loaded interstitial under that tag and uses it up; the player closes it at once.
        /// </summary>
        public static void showHZInterstitialAd(string tag)
        {
            Log("showHZInterstitialAd", tag);
            if (interstitialLoaded)
            {
                interstitialLoaded = false;
                InterstitialAdDisplayListenerDelegate?.Invoke("show", tag);
                InterstitialAdDisplayListenerDelegate?.Invoke("hide", tag);
            }
            else
            {
                InterstitialAdDisplayListenerDelegate?.Invoke("failed", tag);
            }
        }

        public static bool isAvailableHZIncentivizedAd(string tag)
        {
            return videos.Contains(tag);
        }

        /// <summary>
        /// Shows the loaded video of that tag, watched to the end, and uses it up.
        /// </summary>
        public static void showHZIncentivizedAd(string tag)
        {
            Log("showHZIncentivizedAd", tag);
            videos.Remove(tag);
            IncentivizedAdDisplayListenerDelegate?.Invoke("show", tag);
            IncentivizedAdDisplayListenerDelegate?.Invoke("incentivized_result_complete", tag);
            IncentivizedAdDisplayListenerDelegate?.Invoke("hide", tag);
        }

        public static void initGameCenterManager()
        {
            Log("initGameCenterManager");
            IsPlayerConnected = true;
            OnGameCenterAuth?.Invoke(true);
        }

        public static void reportScore(int score, string leaderboardId)
        {
            Log("reportScore", score, leaderboardId);
            bestScores[leaderboardId] = Math.Max(score, bestScores.GetValueOrDefault(leaderboardId));
        }

        public static void loadCurrentPlayerScore(string leaderboardId)
        {
            Log("loadCurrentPlayerScore", leaderboardId);
            OnScoreLoaded?.Invoke(true, bestScores.GetValueOrDefault(leaderboardId));
        }

        public static void showLeaderboard(string leaderboardId)
        {
            Log("showLeaderboard", leaderboardId);
        }

        public static void UnlockAchievement(string achievementId)
        {
            Log("UnlockAchievement", achievementId);
        }

        public static void addProduct(string productId)
        {
            Log("addProduct", productId);
            products[productId] = new ProductTemplate(0.99, "EUR");
        }

        public static void loadStore()
        {
            Log("loadStore");
            OnBillingConnected?.Invoke(true);
        }

        public static void RetrieveProducDetails()
        {
            Log("RetrieveProducDetails");
            OnRetrieveProductFinished?.Invoke(true);
        }

        public static bool IsProductPurchased(string productId)
        {
            return purchased.Contains(productId);
        }

        /// <summary>
        /// Marks a product bought in the player's store account. Only a test calls it.
        /// </summary>
        public static void MarkPurchased(string productId)
        {
            purchased.Add(productId);
        }

        public static ProductTemplate GetProductById(string productId)
        {
            return products.GetValueOrDefault(productId);
        }

        public static void addEventListener(string eventName)
        {
            Log("addEventListener", eventName);
        }

        public static void EnableImmersiveMode()
        {
            Log("EnableImmersiveMode");
        }

        public static void showMessage(string title, string message)
        {
            Log("showMessage", title, message);
        }

        public static void logEventGoogleAnalytics(string category, string action, string label)
        {
            Log("logEventGoogleAnalytics", category, action, label);
        }

        public static void logRealMoneyPurchase(string item, int quantity, string place, double price, string currencyCode)
        {
            Log("logRealMoneyPurchase", item, quantity, place, price, currencyCode);
        }
    }

    /// <summary>
    /// A store product's listing.
    /// </summary>
    public class ProductTemplate
    {
        private double price;
        private string currencyCode;

        public ProductTemplate(double price, string currencyCode)
        {
            this.price = price;
            this.currencyCode = currencyCode;
        }

        public double GetPrice()
        {
            return price;
        }

        public string GetCurrencyCode()
        {
            return currencyCode;
        }
    }
}
