using System;

/// <summary>
/// The game's hand-off point: each raiser raises the event of its own name for the rest of the game.
/// </summary>
public static class EventManager
{
    public static event EventHandler EndRace;
    public static event EventHandler InitGameCenter;
    public static event EventHandler PauseAudioListener;
    public static event EventHandler UnpauseAudioListener;
    public static event EventHandler PauseSaveMeTimer;
    public static event EventHandler DeadEnd;
    public static event EventHandler<bool> SaveMe;
    public static event EventHandler DoubleScoreCoins;
    public static event EventHandler UpdateUIHighscore;
    public static event EventHandler NoAds;
    public static event EventHandler RefundNoAds;
    public static event EventHandler UnlockAll;
    public static event EventHandler RefundUnlockAll;
    public static event EventHandler<int> UnlockPlayer;

    /// <summary>
    /// Called at the race's end; the first race is then done.
    /// </summary>
    public static void OnEndRace()
    {
        Raise(EndRace);
        Database.SaveFirstRaceDone(true);
    }

    public static void OnInitGameCenter()
    {
        Raise(InitGameCenter);
    }

    public static void OnPauseAudioListener()
    {
        Raise(PauseAudioListener);
    }

    public static void OnUnpauseAudioListener()
    {
        Raise(UnpauseAudioListener);
    }

    public static void OnPauseSaveMeTimer()
    {
        Raise(PauseSaveMeTimer);
    }

    public static void OnDeadEnd()
    {
        Raise(DeadEnd);
    }

    public static void OnSaveMe(bool value)
    {
        if (SaveMe != null)
        {
            SaveMe(null, value);
        }
    }

    public static void OnDoubleScoreCoins()
    {
        Raise(DoubleScoreCoins);
    }

    public static void OnUpdateUIHighscore()
    {
        Raise(UpdateUIHighscore);
    }

    /// <summary>
    /// No Ads is owned from now on; the next SaveToDisk keeps it.
    /// </summary>
    public static void OnNoAds()
    {
        Database.SaveNoAds(true);
        Raise(NoAds);
    }

    public static void OnRefundNoAds()
    {
        Database.SaveNoAds(false);
        Raise(RefundNoAds);
    }

    public static void OnUnlockAll()
    {
        Raise(UnlockAll);
    }

    public static void OnRefundUnlockAll()
    {
        Raise(RefundUnlockAll);
    }

    /// <summary>
    /// The index is the player's slot in AppEventHandlerData.PlayerProducts.
    /// </summary>
    public static void OnUnlockPlayer(int index)
    {
        if (UnlockPlayer != null)
        {
            UnlockPlayer(null, index);
        }
    }

    private static void Raise(EventHandler handler)
    {
        if (handler != null)
        {
            handler(null, EventArgs.Empty);
        }
    }
}
