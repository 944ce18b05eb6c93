/*
 * Tells a first install from a returning session by whether the RegisteredUser key exists in
 * PlayerPrefs. RegisterUser writes that key, so every later launch reads as NewSession.
 */
using UnityEngine;
public class SessionManager : Singleton<SessionManager>
{
    private SessionType sessionType;

    public bool HasUserName
    {
        get 
        {
            // An empty name, which GameState stores on first run, counts as no name.
            return !string.IsNullOrEmpty(Singleton<GameState>.Instance.UserName);
        }
    }

    public SessionType SessionType
    {
        get { return sessionType; }
        set { sessionType = value; }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        if (PlayerPrefs.HasKey(GameStateKey.RegisteredUser.ToString()))
        {
            sessionType = SessionType.NewSession;
        }
        else
        {
            sessionType = SessionType.NewInstall;
        }
    }

    public void RegisterUser()
    {
        PlayerPrefs.SetInt(GameStateKey.RegisteredUser.ToString(), 1);
    }
}
