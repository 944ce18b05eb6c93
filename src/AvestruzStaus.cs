/// <summary>
/// Five states, Idle through Impact, numbered 0 to 4 in order.
/// </summary>
public enum AvestruzStaus
{
    Idle,
    Run,
    Atack,
    Death,
    Impact
}
