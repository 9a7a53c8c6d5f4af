namespace Mimenia.SDK
{
    /// <summary>
    /// Raised after the player's level went up (PlayerExperience.LevelUpEvent).
    /// </summary>
    public delegate void PlayerLevelHandler();
}
