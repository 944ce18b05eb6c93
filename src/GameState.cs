/*
 * Holds the player's lasting progress (level counters for three scenes, money, points and user
 * name) in a singleton that survives scene loads and is backed by PlayerPrefs. Awake reads every
 * value and writes a default for any missing key, so later reads come from the fields. Level
 * advances and unlocks go through SaveLevel, which writes each changed counter at once. Money and
 * points can change in memory only, and reach storage when AddMoney, SaveMoney or SavePoints runs.
 */
using System;
using UnityEngine;
public class GameState : Singleton<GameState>
{
    public Action ShowReviewPage;
    private bool musicEnabled;
    private int asteroidsLevel ;
    private int mineLevel;
    private int volcanoLevel;
    private int money;
    private int points;
    private string userName;

    #region Public Properties

    public bool MusicEnabled
    {
        get { return musicEnabled; }
        set { musicEnabled = value; }
    }

    public string NextLevel
    {
        get;
        set;
    }

    public int AsteroidsLevel
    {
        get { return asteroidsLevel; }
    }

    public int MineLevel
    {
        get { return mineLevel; }
    }

    public int VolcanoLevel
    {
        get { return volcanoLevel; }
    }

    public int Money
    {
        get { return money; }
    }

    public int Points
    {
        get { return points; }
    }
    public string UserName
    {
        get { return userName; }
        set
        {
            // Null, empty or unchanged names are ignored, so this setter can never clear a stored
            // name; an accepted name is written to PlayerPrefs at once.
            if (userName != value && !string.IsNullOrEmpty(value))
            {
                userName = value;
                PlayerPrefs.SetString(GameStateKey.UserName.ToString(), userName);
            }
        }
    }
    #endregion

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        // Each loader seeds PlayerPrefs with its default when the key is absent, so after Awake
        // every key exists.
        LoadScenesLevel();
        LoadMoney();
        LoadPoints();
        LoadUserName();
    }
    private void IncreaseAsteroids()
    {
        asteroidsLevel++;
        PlayerPrefs.SetInt(GameStateKey.AsteroidsLevel.ToString(), asteroidsLevel);
    }
    private void IncreaseMine()
    {
        mineLevel++;
        PlayerPrefs.SetInt(GameStateKey.MineLevel.ToString(), mineLevel);
    }

    private void IncreaseVolcano()
    {
        volcanoLevel++;
        PlayerPrefs.SetInt(GameStateKey.VolcanoLevel.ToString(), volcanoLevel);
    }

    #region" Public Methods"
    /// <summary>
    /// levelName is the scene prefix, so "Asteroids" becomes "AsteroidsLevel"; a name with no
    /// matching GameStateKey member makes Enum.Parse throw. Trace: the first Asteroids win at
    /// asteroidsLevel 1 raises mineLevel from 0 to 1 and asteroids to 2, and the next win only
    /// raises asteroids to 3. Mine at level 1 opens Volcano the same way.
    /// </summary>
    public void SaveLevel(string levelName)
    {
        GameStateKey key = (GameStateKey) Enum.Parse(typeof (GameStateKey), string.Format("{0}Level",levelName));
        switch (key)
        {
            case GameStateKey.AsteroidsLevel:
                if (asteroidsLevel == 1)
                {
                    //es que se abri nivel mina
                    IncreaseMine();
                }
                IncreaseAsteroids();
                break;
            case GameStateKey.MineLevel:
                if (mineLevel == 1)
                {
                    //es que se abri nivel volcn
                    IncreaseVolcano();
                }
                IncreaseMine();
                break;
            case GameStateKey.VolcanoLevel:
                IncreaseVolcano();
                break;
        }

    }

    /// <summary>
    /// Picks the counter of the scene now loaded; any scene other than the three named ones reports
    /// 1.
    /// </summary>
    public int GetCurrentLevel()
    {
        switch (Application.loadedLevelName)
        {
            case "Asteroids":
                return asteroidsLevel;
            case "Mine":
                return mineLevel;
            case "Volcano":
                return volcanoLevel;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Overwrites and writes all three counters directly, without the unlock steps in SaveLevel.
    /// </summary>
    public void SetLevels(int asteroidsLevel, int mineLevel, int volcanoLevel)
    {
        this.asteroidsLevel = asteroidsLevel;
        this.mineLevel = mineLevel;
        this.volcanoLevel = volcanoLevel;
        PlayerPrefs.SetInt(GameStateKey.AsteroidsLevel.ToString(), this.asteroidsLevel);
        PlayerPrefs.SetInt(GameStateKey.MineLevel.ToString(), this.mineLevel);
        PlayerPrefs.SetInt(GameStateKey.VolcanoLevel.ToString(), this.volcanoLevel);
    }

    public void AddMoney(int cant)
    {
        money += cant;
        SaveMoney();
    }

    /// <summary>
    /// Changes only the in-memory value, which is written on the next SaveMoney or AddMoney.
    /// </summary>
    public void SetMoney(int cant)
    {
        money = cant;
    }

    /// <summary>
    /// Like SetMoney, this is not stored until SaveMoney runs.
    /// </summary>
    public void RemoveMoney(int cant)
    {
        money -= cant;
    }

    public void SaveMoney()
    {
        PlayerPrefs.SetInt(GameStateKey.Money.ToString(), Money);
    }

    /// <summary>
    /// The cast truncates each call's value, so AddPoints(12.9f) adds 12; the total is stored only
    /// by SavePoints.
    /// </summary>
    public void AddPoints(float newPoints)
    {
        points += (int)newPoints;
    }

    public void SetPoints(float newPoints)
    {
        points = (int)newPoints;
    }

    public void SavePoints()
    {
        PlayerPrefs.SetInt(GameStateKey.Points.ToString(), points);
    }
    #endregion

    #region "Private Methods"

    /// <summary>
    /// Returns the stored int, or else writes defaultValue under the key and returns it.
    /// </summary>
    private int LoadData(GameStateKey key, int defaultValue)
    {
        if (PlayerPrefs.HasKey(key.ToString()))
        {
            return PlayerPrefs.GetInt(key.ToString());
        }
        PlayerPrefs.SetInt(key.ToString(), defaultValue);
        return defaultValue;
    }

    /// <summary>
    /// A first run starts Asteroids at 1 and Mine and Volcano at 0 until SaveLevel raises them.
    /// </summary>
    private void LoadScenesLevel()
    {
        asteroidsLevel = LoadData(GameStateKey.AsteroidsLevel, 1);
        mineLevel = LoadData(GameStateKey.MineLevel, 0);
        volcanoLevel = LoadData(GameStateKey.VolcanoLevel, 0);
    }

    private void LoadMoney()
    {
        // A new player starts with 250 money, equal to the level-1 price in Improvements.
        money = LoadData(GameStateKey.Money, 250);
    }

    private void LoadPoints()
    {
        points = LoadData(GameStateKey.Points, 0); 
    }


    private void LoadUserName()
    {
        if (PlayerPrefs.HasKey(GameStateKey.UserName.ToString()))
        {
            userName = PlayerPrefs.GetString(GameStateKey.UserName.ToString());
        }
        else
        {
            PlayerPrefs.SetString(GameStateKey.UserName.ToString(), string.Empty);
            userName = string.Empty;
        }
    }
    #endregion
}
