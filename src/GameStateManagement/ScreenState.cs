namespace GameStateManagement
{
    /// <summary>
    /// How far a screen is shown: fading in, fully shown, fading out, or fully covered and not
    /// drawn at all.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
