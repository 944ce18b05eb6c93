/*
 * Runs a modal panel that asks the player for a user name. Start clears the input and hides the
 * panel. ShowUserNamePanel fills the localized labels, shows the panel, replays its scale tween
 * and sets Tapado on every listed Tapable. AccetClick stores a non-empty name in GameState, asks
 * WebManager to save the user data, then hides the panel and clears Tapado. Escape hides the panel
 * and clears Tapado without saving anything.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof (TweenScale))] 
public class UserNamePanel : MonoBehaviour {
	
	public UIInput InputUI;
	
	public UILabel Label;
	
	public UILabel TitleLabel1;
	
	public UILabel TitleLabel2;
	
	public UILabel ButtonLabel;
	
	private TweenScale tweenScale;
	
	public List<Tapable> TapablePanel;
	
	#region MonoBehaviour
	private void Start () {
		this.tweenScale = this.GetComponent<TweenScale>();
		this.InputUI.value = string.Empty;	
		this.gameObject.SetActive(false);
	}
	
	private void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			this.gameObject.SetActive(false);	
			foreach (var tapable in this.TapablePanel) tapable.Tapado = false;
		}
	}
	#endregion
	
	public void AccetClick() {
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		// An empty input leaves the panel open with nothing saved, even though the click sound has
		// already played.
		if (string.IsNullOrEmpty(this.InputUI.value)) return;
		
		Singleton<GameState>.Instance.UserName = this.InputUI.value;
		
		Singleton<WebManager>.Instance.SaveUserData();
		
		this.gameObject.SetActive(false);	
		
		foreach (var tapable in this.TapablePanel) tapable.Tapado = false;
	}
	
	public void ShowUserNamePanel() {
		this.SetLabels();
			
		this.gameObject.SetActive(true);	
		// Reset comes before Play so that each showing starts the scale tween from its beginning.
		this.tweenScale.Reset();
		this.tweenScale.Play();
		
		this.Label.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
		
		foreach (var tapable in this.TapablePanel) tapable.Tapado = true;
	}
	
	private void SetLabels() {
		this.TitleLabel1.text = Singleton<Strings>.Instance.StringsResources["userName1"];
		
		this.TitleLabel2.text = Singleton<Strings>.Instance.StringsResources["userName2"];
		
		var titleScale = new Vector3(0.8f, 0.8f, 1f);
		
		this.TitleLabel1.transform.localScale = titleScale;
		
		this.TitleLabel2.transform.localScale = titleScale;
		
		this.ButtonLabel.text = Singleton<Strings>.Instance.StringsResources["accept"];
		
		this.ButtonLabel.transform.localScale = new Vector3(1.4f, 0.8f, 1f);
	}
}
