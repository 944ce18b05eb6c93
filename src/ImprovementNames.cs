/// <summary>
/// Five improvements, ReloadTimeLevel through DoublePoints, numbered 0 to 4 in order.
/// </summary>
public enum ImprovementNames
{
    ReloadTimeLevel,
    TemperatureReductionLevel,
    ShotSpeedLevel,
    ShieldLevel,
    DoublePoints
}
