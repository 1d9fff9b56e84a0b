using UnityEngine;

/// <summary>
/// Keeps which panel of the scene is open: the main menu at start, gameplay in a race, save-me when
/// the player crashes, score at the end of a race.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    private enum Panel
    {
        MainMenu,
        Gameplay,
        SaveMe,
        Score,
    }

    private Panel panel = Panel.MainMenu;

    private void Awake()
    {
        Instance = this;
    }

    public void OpenPanelGameplay()
    {
        panel = Panel.Gameplay;
        GameplayData.Offgame = false;
    }

    /// <summary>
    /// Opened when the player crashes; the race is not over yet.
    /// </summary>
    public void OpenPanelSaveMe()
    {
        panel = Panel.SaveMe;
    }

    /// <summary>
    /// Opened at the end of a race, which it ends.
    /// </summary>
    public void OpenPanelScore()
    {
        panel = Panel.Score;
        GameplayData.Offgame = true;
        EventManager.OnEndRace();
    }

    public bool IsPanelSaveMe()
    {
        return panel == Panel.SaveMe;
    }

    public bool IsPanelScore()
    {
        return panel == Panel.Score;
    }

    /// <summary>
    /// Ends the shop's wait for the store.
    /// </summary>
    public void FinishPurchase()
    {
        Debug.Log("Purchase finished");
    }
}
