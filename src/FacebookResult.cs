/// <summary>
/// Two outcomes: Success is 0 and Error is 1.
/// </summary>
public enum FacebookResult
{
    Success,
    Error
}
