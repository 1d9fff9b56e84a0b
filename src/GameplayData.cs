/// <summary>
/// Race state shared across the game.
/// </summary>
public static class GameplayData
{
    /// <summary>
    /// True while the player is out of a race.
    /// </summary>
    public static bool Offgame = true;
}
