/// <summary>
/// Four states, Fly through Death, numbered 0 to 3 in order.
/// </summary>
public enum PterodactiloStatus
{
    Fly,
    PreAttack,
    Attack,
    Death
}
