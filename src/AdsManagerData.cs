/*
 * Holds per-platform ad identifiers in a ScriptableObject asset and shares one copy through
 * Instance, which AdsManager reads when it creates its AdMob ad.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AdsManagerData", menuName = "Template/AdsManagerData", order = 1)]
[ExecuteInEditMode]
public class AdsManagerData : ScriptableObject
{
    public string iOS_admobPremiumAdUnit = string.Empty;
    public string android_admobPremiumAdUnit = string.Empty;
    public string iOS_revmobId = string.Empty;
    public string android_revmobId = string.Empty;

    private AdsManagerData()
    {
    }

    public string RevmobId
    {
        get
        {
            return android_revmobId;
        }
    }

    private static AdsManagerData instance = null;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static AdsManagerData Instance
    {
        get
        {
            // Loads the asset named AdsManagerData from Resources on first use. If none exists, a
            // blank instance with empty identifiers is cached instead, so later calls do not retry
            // the load.
            if (instance == null)
            {
                instance = Resources.Load("AdsManagerData") as AdsManagerData;
                if (instance == null)
                {
                    instance = CreateInstance<AdsManagerData>();
                }
            }
            return instance;
        }
    }
}
