/// <summary>
/// Nine event keys, numbered 0 to 8 in the order written.
/// </summary>
public enum FlurryEventKey
{
    PurchaseGoldSucess,
    PurchaseGoldError,
    ConsumeProductError,
    LevelPassed,
    ActionAfterWin,
    FacebookResult,
    LevelLose,
    ActionAfterLose,
    PurchaseImprovement
}
