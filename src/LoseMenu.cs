using System.Collections;
using System;
using UnityEngine;

public class LoseMenu : WinLoseMenu
{
	/// <summary>
	/// The Tapado override is backed by this field, and every button handler below returns early
	/// while it is true.
	/// </summary>
	private bool tapado;
	public override bool Tapado
	{
		get { return tapado; }
		set { tapado = value; }
	}
	
	/// <summary>
	/// Show the lose menu
	/// </summary>
	public void ShowLoseMenu()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.Win, 15f);
		
		//Set scores
		SetScores();
		
		//Set this game object to active
		thisGameObject.SetActive(true);
		
		//Scale the panel
		tweenScale.Reset();
		tweenScale.Play();
		
		//Log event
		Singleton<Flurry>.Instance.AddLevelLoseEvent();
		
		// The garbage collection is delayed 0.5 seconds so it does not stall the scale tween that
		// has just started.
		StartCoroutine(ClearMemory());
	}
	
	private IEnumerator ClearMemory()
	{
		yield return new WaitForSeconds(0.5f);
		
		GC.Collect();
	}
	
	/// <summary>
	/// Set all labels in the scene
	/// </summary>
	protected override void SetLabels()
	{
		SetCommonLabels(Singleton<Strings>.Instance.StringsResources["youLose"],
			Singleton<Strings>.Instance.StringsResources["retry"],
			Singleton<Strings>.Instance.StringsResources["hangar"],
			Singleton<Strings>.Instance.StringsResources["planetMap"],
		    Singleton<Strings>.Instance.StringsResources["mainMenu"]);
	}
	
	/// <summary>
	/// Retry button click
	/// </summary>
	public void RetryClick()
	{
		// While another panel is on top, clicks do nothing, so no analytics event is logged and no
		// scene is loaded.
		if (tapado)
			return;
		
		//Log event
		Singleton<Flurry>.Instance.AddActionAfterLoseEvent("Retry");
		
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		// Save Scores
		Singleton<SceneState>.Instance.SaveScores();
		
		// Scores are saved before the current level is reloaded, so progress from the lost run
		// survives the retry.
		StartCoroutine(LoadScene(Application.loadedLevelName, true));
	}
	
	/// <summary>
	/// Hangar button click
	/// </summary>
	public override void HangarClick()
	{
		if (tapado)
			return;
		
		//Log event
		Singleton<Flurry>.Instance.AddActionAfterLoseEvent("Hangar");
		
		// The Flurry event is logged before the base class handles the button.
		base.HangarClick();
	}
	
	/// <summary>
	/// StarMap button click
	/// </summary>
	public override void StarMapClick()
	{
		if (tapado)
			return;
		
		//Log event
		Singleton<Flurry>.Instance.AddActionAfterLoseEvent("StarMap");
		
		base.StarMapClick();
	}
	
	/// <summary>
	/// MainMenu button click
	/// </summary>
	public override void MainMenuClick()
	{
		if (tapado)
			return;
		
		//Log event
		Singleton<Flurry>.Instance.AddActionAfterLoseEvent("MainMenu");
		
		base.MainMenuClick();
	}
}
