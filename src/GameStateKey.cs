/// <summary>
/// Seven keys, AsteroidsLevel through RegisteredUser, numbered 0 to 6 in order.
/// </summary>
public enum GameStateKey
{
    AsteroidsLevel,
    MineLevel,
    VolcanoLevel,
    Money,
    Points,
    UserName,
    RegisteredUser
}
