namespace Paris.Game
{
    /// <summary>
    /// Messages the actors exchange. A Trigger sends message 0 to the actors in its zone, so Win
    /// must stay first.
    /// </summary>
    public enum MessageType
    {
        Win = 0,
        GameOver,
        Die,
        Stop
    }
}
