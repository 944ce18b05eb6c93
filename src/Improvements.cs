/*
 * Tracks the player's bought upgrade levels and the double-points flag, loads them from
 * PlayerPrefs in Awake and prices the next step from a fixed cost table. A purchase goes through
 * IncreaseImprovement, which charges GameState, raises the matching field by reflection, writes it
 * and asks WebManager to save user data. The readonly base and step constants are read elsewhere
 * to turn a level into a gameplay value, and CanUpgrade compares each level with its cap.
 */
using System.Collections.Generic;
using UnityEngine;
public class Improvements : Singleton<Improvements>
{
    public readonly int MaxReloadTimeLevel = 5;
    public readonly float InitialReloadTime = 0.7f;
    public readonly float ReloadTimeImprovement = 0.07f;

    public readonly int MaxTemperatureReductionLevel = 5;
    /// <summary>
    /// TemperatureState uses this pair as base plus step times level, so at level 4 cooling is 8 +
    /// 2.5 × 4 = 18 per second.
    /// </summary>
    public readonly float InitialTemperatureReductionTime = 8f;
    public readonly float TemperatureReductionImprovement = 2.5f;

    public readonly int MaxShotSpeedLevel = 5;
    public readonly float InitialShotSpeed = 100f;
    public readonly float ShotSpeedImprovement = 20f;

    public readonly int MaxShieldLevel = 5;

    public int ReloadTimeLevel;
    public int TemperatureReductionLevel;
    public int ShotSpeedLevel;
    public int ShieldLevel;

    /// <summary>
    /// Stored as 1 for true and 0 for false; SceneState.AddImpact doubles impact points while it is
    /// set.
    /// </summary>
    public bool DoublePoints;

    /// <summary>
    /// Maps the level being bought, 1 to 5, to its price; it is filled in Awake.
    /// </summary>
    private Dictionary<int, int> upgradeCost = new Dictionary<int, int>();

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        upgradeCost.Add(1, 250);
        upgradeCost.Add(2, 1000);
        upgradeCost.Add(3, 2500);
        upgradeCost.Add(4, 5000);
        upgradeCost.Add(5, 10000);

        LoadImprovements();
    }

    private void LoadImprovements()
    {
        ReloadTimeLevel = LoadImprovement(ImprovementNames.ReloadTimeLevel);
        TemperatureReductionLevel = LoadImprovement(ImprovementNames.TemperatureReductionLevel);
        ShotSpeedLevel = LoadImprovement(ImprovementNames.ShotSpeedLevel);
        ShieldLevel = LoadImprovement(ImprovementNames.ShieldLevel);
        DoublePoints = LoadImprovement(ImprovementNames.DoublePoints) == 1;
    }

    /// <summary>
    /// Missing keys are seeded with 0, so a new player starts every upgrade at level 0 with double
    /// points off.
    /// </summary>
    private int LoadImprovement(ImprovementNames levelName)
    {
        if (PlayerPrefs.HasKey(levelName.ToString()))
        {
            return PlayerPrefs.GetInt(levelName.ToString());
        }
        PlayerPrefs.SetInt(levelName.ToString(), 0);
        return 0;
    }

    /// <summary>
    /// Writes every field at once, while IncreaseImprovement writes only the one it changed.
    /// </summary>
    public void SaveImprovements() 
    {
        PlayerPrefs.SetInt(ImprovementNames.ShieldLevel.ToString(), ShieldLevel);
        PlayerPrefs.SetInt(ImprovementNames.TemperatureReductionLevel.ToString(), TemperatureReductionLevel);
        PlayerPrefs.SetInt(ImprovementNames.ReloadTimeLevel.ToString(), ReloadTimeLevel);
        PlayerPrefs.SetInt(ImprovementNames.ShotSpeedLevel.ToString(), ShotSpeedLevel);
        PlayerPrefs.SetInt(ImprovementNames.DoublePoints.ToString(), DoublePoints ? 1 : 0);
    }

    /// <summary>
    /// Looks up the public field whose name equals the enum name, so each upgradable
    /// ImprovementNames member must match an int field here exactly. The price is taken and money
    /// saved before the level rises: with ShieldLevel 2 this charges upgradeCost[3] = 2500 and then
    /// stores 3 in both the field and PlayerPrefs.
    /// </summary>
    public void IncreaseImprovement(ImprovementNames levelName)
    {
        var improvementFiels = this.GetType().GetField(levelName.ToString());
        int currentValue = (int)improvementFiels.GetValue(this);

        int upgradeValue = GetNextLevelValue(levelName);

        Singleton<GameState>.Instance.RemoveMoney(upgradeValue);
        Singleton<GameState>.Instance.SaveMoney();

        currentValue++;
        improvementFiels.SetValue(this, currentValue);
        PlayerPrefs.SetInt(levelName.ToString(), currentValue);

        Singleton<WebManager>.Instance.SaveUserData();
    }

    /// <summary>
    /// Returns the price of the next level. At the cap, where level + 1 has no entry, it returns
    /// the current level's price, so level 5 still shows 10000. Names without a case, such as
    /// DoublePoints, cost 0.
    /// </summary>
    public int GetNextLevelValue(ImprovementNames inprovementName)
    {
        switch(inprovementName)
        {
            case ImprovementNames.ReloadTimeLevel:
                if (upgradeCost.ContainsKey(ReloadTimeLevel + 1))
                {
                    return upgradeCost[ReloadTimeLevel + 1];
                }
                else
                {
                    return upgradeCost[ReloadTimeLevel];
                }
            case ImprovementNames.ShieldLevel:
                if (upgradeCost.ContainsKey(ShieldLevel + 1))
                {
                    return upgradeCost[ShieldLevel + 1];
                }
                else
                {
                    return upgradeCost[ShieldLevel];
                }
            case ImprovementNames.ShotSpeedLevel:
                if (upgradeCost.ContainsKey(ShotSpeedLevel + 1))
                {
                    return upgradeCost[ShotSpeedLevel + 1];
                }
                else
                {
                    return upgradeCost[ShotSpeedLevel];
                }
            case ImprovementNames.TemperatureReductionLevel:
                if (upgradeCost.ContainsKey(TemperatureReductionLevel + 1))
                {
                    return upgradeCost[TemperatureReductionLevel + 1];
                }
                else
                {
                    return upgradeCost[TemperatureReductionLevel];
                }
            default:
                return 0;
        }
    }

    /// <summary>
    /// Only the four levelled upgrades are upgradable here; any other name returns false.
    /// </summary>
    public bool CanUpgrade(ImprovementNames inprovementName)
    {
        switch (inprovementName)
        {
            case ImprovementNames.ReloadTimeLevel:
                return ReloadTimeLevel < MaxReloadTimeLevel;
            case ImprovementNames.ShieldLevel:
                return ShieldLevel < MaxShieldLevel;
            case ImprovementNames.ShotSpeedLevel:
                return ShotSpeedLevel < MaxShotSpeedLevel;
            case ImprovementNames.TemperatureReductionLevel:
                return TemperatureReductionLevel < MaxTemperatureReductionLevel;
            default:
                return false;
        }
    }

    public int GetCurrentLevel(ImprovementNames inprovementName)
    {
        switch (inprovementName)
        {
            case ImprovementNames.ReloadTimeLevel:
                return ReloadTimeLevel;
            case ImprovementNames.ShieldLevel:
                return ShieldLevel;
            case ImprovementNames.ShotSpeedLevel:
                return ShotSpeedLevel;
            case ImprovementNames.TemperatureReductionLevel:
                return TemperatureReductionLevel;
            default:
                return 0;
        }
    }
}
