/// <summary>
/// Seven scene states, Initializing through Win, numbered 0 to 6 in order.
/// </summary>
public enum StateScenes
{
    Initializing,
    Preparing,
    Ready,
    Pause,
    Detonating,
    GameOver,
    Win
}
