/*
 * Win version of the end-of-level menu: it supplies the level-passed texts and a next-level
 * action. ShowWinMenu plays the win sound, fills the scores, shows the menu with its tween, logs a
 * level-passed event and forces a garbage collection 0.5 s later. Tapado is backed by a private
 * flag, and while it is set every click handler here returns at once. Each navigation click logs
 * the chosen action and saves the current scene name as the level before handing off to the base
 * class, which saves the scores and loads the target scene.
 */
using UnityEngine;
using System.Collections;

public class WinMenu : WinLoseMenu {

	private bool tapado;
	
    public override bool Tapado {
        get { return this.tapado; }
        set { this.tapado = value; }
    }
	
	protected override void SetLabels () {
		this.SetCommonLabels(Singleton<Strings>.Instance.StringsResources["levelPassed"], 
		                     Singleton<Strings>.Instance.StringsResources["nextLevel"],
		                     Singleton<Strings>.Instance.StringsResources["hangar"],
		                     Singleton<Strings>.Instance.StringsResources["planetMap"],
		                     Singleton<Strings>.Instance.StringsResources["mainMenu"]);
	}
	
	public void ShowWinMenu() {
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.Win, 15f);
		
		// Runs before the menu appears, setting initialMoney for a later money count.
		this.SetScores();
		
		this.thisGameObject.SetActive(true);
		
		this.tweenScale.Reset();
		
		this.tweenScale.Play();
		
		Singleton<Flurry>.Instance.AddLevelPassetEvent();
		
		this.StartCoroutine(this.ClearMemory());
	}
	
	private IEnumerator ClearMemory() {
		yield return new WaitForSeconds(0.5f);
		
		System.GC.Collect();
	}
	
	#region Clic
	public override void HangarClick() {
		if (this.tapado) return;
		
		Singleton<Flurry>.Instance.AddActionAfterWinEvent("Hangar");
		
		Singleton<GameState>.Instance.SaveLevel(Application.loadedLevelName);
		
		base.HangarClick();
	}
	
	public override void StarMapClick() {
		if (this.tapado) return;
		
		Singleton<Flurry>.Instance.AddActionAfterWinEvent("StartMap");
		
		Singleton<GameState>.Instance.SaveLevel(Application.loadedLevelName);
		
		base.StarMapClick();
	}

	public override void MainMenuClick() {
		if (this.tapado) return;
		
		Singleton<Flurry>.Instance.AddActionAfterWinEvent("MainMenu");
		
		Singleton<GameState>.Instance.SaveLevel(Application.loadedLevelName);
		
		base.MainMenuClick();
	}
	
	public void NextLevelClick() {
		if (this.tapado) return;
		
		Singleton<Flurry>.Instance.AddActionAfterWinEvent("NextLevel");
		
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		Singleton<SceneState>.Instance.SaveScores();
		
		Singleton<GameState>.Instance.SaveLevel(Application.loadedLevelName);
		
		// Passes the current scene name with withLoadingScene true, so GameState.NextLevel
		// receives this name and AsteroidsLoading is loaded.
		this.StartCoroutine(this.LoadScene(Application.loadedLevelName, true));
	}
	#endregion
}
