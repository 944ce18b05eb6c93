/*
 * Runs a dimming background for the pause and end-of-round menus. It listens for scene state
 * messages, fades in on GameOver, Pause or Win, and hides on Ready. ShowEnded opens the menu for
 * the current state. On Win or GameOver with no user name yet, it also opens the user name panel
 * 0.3 seconds later.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TweenAlpha))]
public class ShowMenuBackground : MonoBehaviour 
{
	public PauseMenu PauseMenu;
	public WinMenu WinMenu;
	public LoseMenu LoseMenu;
	public UserNamePanel UserNamePanel;
	
	private TweenAlpha tween;
	private GameObject thisGameObject;
	
	void Start() 
	{
		thisGameObject = this.gameObject;
		tween = GetComponent<TweenAlpha>();
		
		// The listener is added before the object deactivates itself, so state messages still
		// reach it while hidden.
		Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
		
		thisGameObject.SetActive(false);
	}
	
	void SceneStateChanged(SceneStateChangedEventArgs e)
	{
		// States other than these four leave the background as it is.
		if (e.NewState == StateScenes.GameOver || e.NewState == StateScenes.Pause || e.NewState == StateScenes.Win)
		{	
			thisGameObject.SetActive(true);
			tween.Reset();
			tween.Play();
		}
		else if (e.NewState == StateScenes.Ready)
		{
			thisGameObject.SetActive(false);
		}
	}
	
	public void ShowEnded()
	{
		if(Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
		{
			PauseMenu.ShowPauseMenu();
		}
		else if(Singleton<SceneState>.Instance.CurrentState == StateScenes.Win)
		{
			WinMenu.ShowWinMenu();
			if(string.IsNullOrEmpty( Singleton<GameState>.Instance.UserName)) 
				StartCoroutine(ShowUserNamePanel());
		}
		else if(Singleton<SceneState>.Instance.CurrentState == StateScenes.GameOver)
		{
			LoseMenu.ShowLoseMenu();
			if(string.IsNullOrEmpty( Singleton<GameState>.Instance.UserName)) 
				StartCoroutine(ShowUserNamePanel());
		}
	}
	
	IEnumerator ShowUserNamePanel()
	{
		yield return new WaitForSeconds(0.3f);
		UserNamePanel.ShowUserNamePanel();	
	}
}
