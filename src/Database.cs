using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs and written to disk by SaveToDisk.
/// </summary>
public static class Database
{
    /// <summary>
    /// True while a purchase waits for the store; kept in memory only.
    /// </summary>
    public static bool Buying;

    public static bool LoadNoAds()
    {
        return PlayerPrefs.GetInt("NoAds", 0) == 1;
    }

    public static void SaveNoAds(bool noAds)
    {
        PlayerPrefs.SetInt("NoAds", noAds ? 1 : 0);
    }

    /// <summary>
    /// Sound is on until the player turns it off.
    /// </summary>
    public static bool LoadSound()
    {
        return PlayerPrefs.GetInt("Sound", 1) == 1;
    }

    public static bool IsFirstRaceDone()
    {
        return PlayerPrefs.GetInt("FirstRaceDone", 0) == 1;
    }

    public static void SaveFirstRaceDone(bool done)
    {
        PlayerPrefs.SetInt("FirstRaceDone", done ? 1 : 0);
    }

    public static int LoadHighscore()
    {
        return PlayerPrefs.GetInt("Highscore", 0);
    }

    public static void SaveHighscore(int highscore)
    {
        PlayerPrefs.SetInt("Highscore", highscore);
    }

    public static bool LoadPlayerConnected()
    {
        return PlayerPrefs.GetInt("PlayerConnected", 0) == 1;
    }

    public static void SavePlayerConnected(bool connected)
    {
        PlayerPrefs.SetInt("PlayerConnected", connected ? 1 : 0);
    }

    public static int LoadPlayerConnectionAttemps()
    {
        return PlayerPrefs.GetInt("PlayerConnectionAttemps", 0);
    }

    public static void SavePlayerConnectionAttemps(int attempts)
    {
        PlayerPrefs.SetInt("PlayerConnectionAttemps", attempts);
    }

    /// <summary>
    /// True when the leaderboard was asked for before sign-in, so it opens once signed in.
    /// </summary>
    public static bool LoadShowingLeaderboard()
    {
        return PlayerPrefs.GetInt("ShowingLeaderboard", 0) == 1;
    }

    public static void SaveShowingLeaderboard(bool showing)
    {
        PlayerPrefs.SetInt("ShowingLeaderboard", showing ? 1 : 0);
    }

    public static void SaveToDisk()
    {
        PlayerPrefs.Save();
    }
}
