/// <summary>
/// Six states, Idle through Death, numbered 0 to 5 in order.
/// </summary>
public enum RaptorStaus
{
    Idle,
    Walk,
    Run,
    Atack,
    Exit,
    Death
}
