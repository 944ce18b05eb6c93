/*
 * Runs one play session. It holds shield, enemy count, scene-earned money and float points, plus a
 * state machine whose every change is broadcast through Messenger. Enemy removal and shield loss
 * push the state toward Win or Detonating, and delayed coroutines then settle it into Win or
 * GameOver. SaveScores moves the session totals into GameState, which keeps them across scenes.
 */
using UnityEngine;
using System.Collections;
using System;

public class SceneState : Singleton<SceneState>
{
    public readonly int InitialShielPoints = 100;

    private bool systemPause = false;
    private float points;

    private StateScenes _currentState;
    private int _sceneMoney = 0;
    private int _enemies;
    private float _shieldPoints = 100;
    public StateScenes CurrentState 
    {
        get
        {
            return _currentState;
        }
    }

    public float ShieldPoints
    {
        get
        {
            return _shieldPoints;
        }
    }

    /// <summary>
    /// Stored money plus what this scene earned: 250 stored and 40 collected shows 290, and
    /// OnlySceneMoney gives the 40 alone.
    /// </summary>
    public int SceneMoney
    {
        get
        {
            return Singleton<GameState>.Instance.Money + _sceneMoney;
        }
    }

    public int OnlySceneMoney
    {
        get
        {
            return _sceneMoney;
        }
    }

    public int Points
    {
        get 
        {
            return (int)points; 
        }
    }

    /// <summary>
    /// Reaching zero or below starts detonation, which becomes GameOver four seconds later.
    /// </summary>
    public void DecreaseShield(float points)
    {
        _shieldPoints -= points;
        if (_shieldPoints <= 0)
        {
            SetDetonating();
        }
    }

    public void InitializeEnemies(int maxEnemies)
    {
        _enemies = maxEnemies;
    }

    /// <summary>
    /// Win starts only while Ready, so a removal during Pause or Detonating does not trigger it;
    /// the Win state follows one second later.
    /// </summary>
    public void RemoveEnemy()
    {
        _enemies--;
        if (_enemies <= 0 && CurrentState == StateScenes.Ready)
        {
            StartCoroutine("EntringWin");
        }
        Debug.Log(string.Format("{0} enemies remaining", _enemies));
    }

    public void AddEnemies(int enemies)
    {
        _enemies += enemies;
    }

    public void AddMoney(int cant)
    {
        _sceneMoney += cant;
    }

    /// <summary>
    /// Scene money and points are added to the stored totals and written, then WebManager saves
    /// user data.
    /// </summary>
    public void SaveScores()
    {
        Singleton<GameState>.Instance.AddMoney(_sceneMoney);
        Singleton<GameState>.Instance.AddPoints(points);
        Singleton<GameState>.Instance.SaveMoney();
        Singleton<GameState>.Instance.SavePoints();

        Singleton<WebManager>.Instance.SaveUserData();
    }

    public void AddImpact(float impactPoints)
    {
        if (Singleton<Improvements>.Instance.DoublePoints)
        {
            // The doubling applies per impact, so 15 impact points add 30.
            points += impactPoints*2;
        }
        else
        {
            points += impactPoints;
        }
    }

    #region Scene Status Methods

    public void SetPreparing()
    {
        ChangeState(StateScenes.Preparing);
        
    }

    /// <summary>
    /// If the application was paused while the scene was not Ready, entering Ready drops straight
    /// into Pause.
    /// </summary>
    public void SetReady()
    {
        ChangeState(StateScenes.Ready);
        if (systemPause)
        {
            SetPause();
        }
    }

    public void SetPause()
    {
        ChangeState(StateScenes.Pause);
    }

    public void SetDetonating()
    {
        // The state becomes Detonating now and GameOver four seconds later through the coroutine.
        StartCoroutine("EntringGameOver");
        ChangeState(StateScenes.Detonating);
    }

    public void SetGameOver()
    {
        ChangeState(StateScenes.GameOver);
        Singleton<GameState>.Instance.SaveMoney();
    }

    public void SetWin()
    {
        ChangeState(StateScenes.Win);
        Singleton<GameState>.Instance.SaveMoney();
    }

    #endregion

    #region Private Methdos
    private void ChangeState(StateScenes newState)
    {
        // Old and new states travel together so listeners such as MusicManager can react to the
        // transition itself.
        var oldState = _currentState;
        _currentState = newState;
        Messenger.Broadcast<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged,
                                                        new SceneStateChangedEventArgs() { NewState = _currentState, OldState = oldState });
        Debug.Log(_currentState);
    }

    private IEnumerator EntringGameOver()
    {
        yield return new WaitForSeconds(4);
        SetGameOver();
    }

    private IEnumerator EntringWin()
    {
        yield return new WaitForSeconds(1);
        SetWin();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        systemPause = pauseStatus;
        if (pauseStatus && _currentState == StateScenes.Ready)
        {
            SetPause();
        }
    }

    private void Update()
    {
        // Escape only toggles between Ready and Pause; in every other state it is ignored.
        if (Input.GetKeyDown(KeyCode.Escape) && (_currentState == StateScenes.Ready || _currentState == StateScenes.Pause))
        {
            if (_currentState == StateScenes.Ready)
            {
                SetPause();
            }
            else
            {
                SetReady();
            }
        }
    }
    #endregion
}


public class SceneStateChangedEventArgs : EventArgs
{
    public StateScenes NewState;
    public StateScenes OldState;
}
