namespace Paris.Game
{
    /// <summary>
    /// Messages the actors exchange. A Trigger sends Win to the actors in its zone.
    /// </summary>
    public enum MessageType
    {
        Win = 0,
        GameOver,
        Die,
        Stop
    }
}
