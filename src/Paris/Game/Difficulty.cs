namespace Paris.Game
{
    /// <summary>
    /// Difficulty levels, in the order of MainMenu's MAINMENU_DIFFICULTY_LEVELS strings
    /// </summary>
    public enum Difficulty
    {
        Easy,
        Normal,
        Old_School
    }
}
