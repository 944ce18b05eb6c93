/*
 * Tracks heat: Increase adds heat, Update cools it each frame only while the scene is Ready, and
 * OverHeating reports heat strictly above 190.
 */
using UnityEngine;
public class TemperatureState : Singleton<TemperatureState>
{
    public readonly float MaxTemperature = 190;
    public float CurrentTemperature;
    public bool OverHeating { get { return CurrentTemperature > MaxTemperature; } }

    public void Increase(float increase)
    {
        CurrentTemperature += increase;
    }

    private void Update()
    {
        if(Singleton<SceneState>.Instance.CurrentState != StateScenes.Ready)
        {
            return;
        }
        float reduceAmount = Singleton<Improvements>.Instance.InitialTemperatureReductionTime +
            Singleton<Improvements>.Instance.TemperatureReductionImprovement *
            Singleton<Improvements>.Instance.TemperatureReductionLevel;

        // Cooling is frame-rate independent and floored at 0. At reduction level 2 it drops 13 per
        // second, so 190 clears in about 14.6 seconds.
        var newTemperature = CurrentTemperature - Time.deltaTime * reduceAmount;
        CurrentTemperature = newTemperature < 0 ? 0 : newTemperature;
    }
}
