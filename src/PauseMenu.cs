using System.Collections;
using UnityEngine;
using System;

/// <summary>
/// Pause menu manager
/// </summary>
[RequireComponent(typeof(TweenScale))]
public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// Reference for label
	/// </summary>
	public UILabel PauseLabel;
	public UILabel ContinueLabel;
	public UILabel ResetLevelLabel;
	public UILabel MainMenuLabel;
	public UILabel ExitGameLabel;

	private TweenScale tweenScale;
	private GameObject thisGameObject;
	
	/// <summary>
	/// References
	/// </summary>
	private void Awake()
	{
		// The tween is cached in Awake so that ShowPauseMenu works even if it is called before
		// Start.
		tweenScale = GetComponent<TweenScale>();
	}
	
	/// <summary>
	/// Preload parameters
	/// </summary>
	private void Start()
	{
		thisGameObject = gameObject;

		SetLabels();
		// The labels are filled in before the object is deactivated, because Start will not run
		// again while it is inactive.
		thisGameObject.SetActive(false);
		
		// This listener is added in Start and never removed by this class.
		Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
	}
	
	/// <summary>
	/// Called by the message SceneStatusChanged
	/// Hide the menu when return from Menu
	/// </summary>
	/// <param name='e'>
	/// Arguments of the event
	/// </param>
	private void SceneStateChanged(SceneStateChangedEventArgs e)
	{
		// Only the change from Pause to Ready hides the menu, so resuming from anywhere other than
		// this menu also closes it.
		if(e.OldState == StateScenes.Pause && e.NewState == StateScenes.Ready)
			thisGameObject.SetActive(false);
	}
	
	/// <summary>
	/// Set all labels in the scene
	/// </summary>
	private void SetLabels()
	{
		PauseLabel.text = Singleton<Strings>.Instance.StringsResources["paused"];
		PauseLabel.transform.localScale = new Vector3(1.5f, 1.5f, 0);
		
		Vector3 scale = new Vector3(0.7f, 0.7f, 0f);
		
		ContinueLabel.text = Singleton<Strings>.Instance.StringsResources["continue"];
		ContinueLabel.transform.localScale = scale;

		ResetLevelLabel.text = Singleton<Strings>.Instance.StringsResources["resetLevel"];
		ResetLevelLabel.transform.localScale = scale;

		MainMenuLabel.text = Singleton<Strings>.Instance.StringsResources["mainMenu"];
		MainMenuLabel.transform.localScale = scale;

		ExitGameLabel.text = Singleton<Strings>.Instance.StringsResources["exitGame"];
		ExitGameLabel.transform.localScale = scale;
	}
	
	/// <summary>
	/// Show the pause menu
	/// </summary>
	public void ShowPauseMenu()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ShowPause, 20f);
		
		//Active the gameobject
		thisGameObject.SetActive(true);

		//Animate the panel
		tweenScale.Reset();
		tweenScale.Play();
		
		// The garbage collection runs 0.5 seconds after the menu opens, once the scale tween has
		// had time to start.
		StartCoroutine(ClearMemory());
	}
	
	private IEnumerator ClearMemory()
	{
		yield return new WaitForSeconds(0.5f);
		
		GC.Collect();
	}
	
	/// <summary>
	/// Continue button click
	/// </summary>
	public void ContinueButtonClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		//Continue palying
		thisGameObject.SetActive(false);
		// The menu is hidden before SetReady, and the SceneStateChanged handler hides it again
		// when the state change arrives.
		Singleton<SceneState>.Instance.SetReady();
	}
	
	/// <summary>
	/// Reset level button click
	/// </summary>
	public void ResetLevelButtonClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		//Reload the scene
		StartCoroutine("LoadScene", Application.loadedLevelName);
	}
	
	/// <summary>
	/// Goto main menu button
	/// </summary>
	public void MainMenuButtonClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		//Load the MainMenu level
		StartCoroutine("LoadScene", "MainMenu");
	}
	
	/// <summary>
	/// Goto exit game button
	/// </summary>
	public void ExitGameButtonClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		//Log event
		Singleton<Flurry>.Instance.AppClosing();
		
		//Exit the game
		StartCoroutine("ExitGame");
	}
	
	/// <summary>
	/// This is started by its string name, which allows only one argument and works only while the
	/// method keeps this exact name.
	/// </summary>
	private IEnumerator LoadScene(string sceneName)
	{
		// The 0.3 second wait lets the click sound start before the scene is replaced.
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel(sceneName);
	}
	
	private IEnumerator ExitGame()
	{
		// The 0.3 second delay lets the click sound and the Flurry closing event start before the
		// app quits.
		yield return new WaitForSeconds(0.3f);

		Application.Quit();
	}	
}
