/*
 * Base class for the end-of-level menus, and itself a Tapable. Awake caches the TweenScale. Start
 * caches the GameObject, calls the virtual SetLabels, which subclasses use to call
 * SetCommonLabels, and then hides the menu. Before a subclass shows the menu, SetScores takes a
 * snapshot of GameState money into initialMoney and works out the Facebook reward; CountMoney then
 * ticks the money label up from that snapshot. PublishFacebookClick hands PublishFacebookResponse
 * to the publisher as its callback. The navigation clicks save the scores and load the chosen
 * scene after a short delay.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TweenScale))]
public class WinLoseMenu : Tapable {
		
	protected TweenScale tweenScale;
	
	public UILabel TitleLabel;
	
	public UILabel Button1Label;
	
	public UILabel Button2Label;
	
	public UILabel Button3Label;
	
	public UILabel Button4Label;
	
	public UILabel FacebookLabel1;
	
	public UILabel FacebookLabel2;
	
	public UILabel FacebookLabel3;
	
	public UILabel PublishLabel;
	
	public UILabel TotalMoneyLabel;
	
	public UILabel PointsLabel;

	public UILabel FacebookPresentLabel;
	
	//Tutorial
	public HangarHelpPanel HelpPanel;
	
	protected GameObject thisGameObject;
	
	public UILabel FacebookResultLabel;
	
	public GameObject FacebookButton;
	
	public GameObject FacebookLoader;
	
	/// <summary>
	/// Holds the running total shown in TotalMoneyLabel. SetScores sets it and each CountMoney step
	/// adds one, so SetScores must run before any count starts.
	/// </summary>
	private int initialMoney;
	
	private Transform moneyTransform;
	
	private Vector3 moneyScale = new Vector3(0.8f, 0.8f, 1f);
	
	/// <summary>
	/// Holds the reward for a successful publish. SetScores computes it, and
	/// PublishFacebookResponse both credits it and counts it up on the label.
	/// </summary>
	private int facebookPresent;

	#region MonoBehaviour
	/// <summary>
	/// The tween is cached in Awake rather than Start, so it is already set when a subclass's show
	/// method resets and plays it.
	/// </summary>
	private void Awake() {
		this.tweenScale = this.GetComponent<TweenScale>();
	}
	
	private void Start () {
		this.thisGameObject = this.gameObject;
		
		this.SetLabels();
		
		// Labels are filled once, just before the menu hides itself; scores are filled separately
		// each time the menu is shown.
		this.thisGameObject.SetActive(false);
	}
	#endregion
	
	/// <summary>
	/// Does nothing by default; subclasses override it to pass their localized texts to
	/// SetCommonLabels.
	/// </summary>
	protected virtual void SetLabels() {}
	
	protected void SetCommonLabels(string title, string button1, string button2, string button3, string button4) {
		this.TitleLabel.text = title;
		
		this.TitleLabel.transform.localScale = new Vector3(1.2f, 1.2f, 0f);
		
		var buttonScale = new Vector3(0.7f, 0.7f, 0f);
		
		this.Button1Label.text = button1;
		this.Button1Label.transform.localScale = buttonScale;
		
		this.Button2Label.text = button2;
		this.Button2Label.transform.localScale = buttonScale;
		
		this.Button3Label.text = button3;
		this.Button3Label.transform.localScale = buttonScale;
		
		this.Button4Label.text = button4;
		this.Button4Label.transform.localScale = buttonScale;
		
		this.PublishLabel.text = Singleton<Strings>.Instance.StringsResources["publish"];
		this.PublishLabel.transform.localScale = new Vector3(0.5f, 0.5f, 0f);
		
		var facebookScale = new Vector3(0.4f, 0.4f, 1f);
		
		this.FacebookLabel1.text = Singleton<Strings>.Instance.StringsResources["publishFacebook1"];
		this.FacebookLabel1.transform.localScale = facebookScale;
		
		this.FacebookLabel2.text = Singleton<Strings>.Instance.StringsResources["publishFacebook2"];
		this.FacebookLabel2.transform.localScale = facebookScale;
		
		this.FacebookLabel3.text = Singleton<Strings>.Instance.StringsResources["publishFacebook3"];
		this.FacebookLabel3.transform.localScale = facebookScale;
	}

	protected void SetScores() {
		// The points shown are the scene's points plus the GameState total.
		this.PointsLabel.text = string.Format("{0} p", 
		                                (Singleton<SceneState>.Instance.Points + Singleton<GameState>.Instance.Points).ToString());
		
		this.PointsLabel.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		
		this.initialMoney = Singleton<GameState>.Instance.Money;
		
		this.TotalMoneyLabel.text = this.initialMoney.ToString();
		
		this.moneyTransform = this.TotalMoneyLabel.transform;
		
		this.moneyTransform.localScale = this.moneyScale;
		
		// The reward is 30 per level, capped at 100: level 3 gives 90, while level 4 gives 120,
		// which is clamped to 100.
		this.facebookPresent = Singleton<GameState>.Instance.GetCurrentLevel() * 30;
		
		if (this.facebookPresent > 100) this.facebookPresent = 100;
		
		this.FacebookPresentLabel.text = this.facebookPresent.ToString();
		
		this.FacebookPresentLabel.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
	}
	
	public void InitMoneyCount() {
		// The hangar help is shown only when all four improvement levels are zero, a user name
		// exists, the scene earned at least 100 money, and the ShowHangarHelp preference key is
		// absent.
		var helpPanel = 
			Singleton<Improvements>.Instance.ShieldLevel == 0 && 
			Singleton<Improvements>.Instance.TemperatureReductionLevel == 0 &&
			Singleton<Improvements>.Instance.ShotSpeedLevel == 0 &&
			Singleton<Improvements>.Instance.ReloadTimeLevel == 0 && 
			Singleton<SessionManager>.Instance.HasUserName &&
			Singleton<SceneState>.Instance.SceneMoney >= 100 &&
			!PlayerPrefs.HasKey("ShowHangarHelp");
		
		// Counts OnlySceneMoney onto initialMoney; when the flag is set, the help panel opens only
		// after the count finishes.
		this.StartCoroutine(this.CountMoney(Singleton<SceneState>.Instance.OnlySceneMoney, helpPanel));
	}
	
	protected void PublishFacebookResponse(FacebookResult response, string error) {
		this.FacebookLoader.SetActive(false);
		
		// Any result other than Error takes the success branch.
		if (response == FacebookResult.Error) {
			this.FacebookResultLabel.color = Color.red;
			
			this.FacebookResultLabel.text = Singleton<Strings>.Instance.StringsResources["error"];
			
			this.StartCoroutine(this.ShowFacebookButton());
			
			Singleton<Flurry>.Instance.AddFacebookResultEvent(FacebookResult.Error, error);
		} else {
			this.FacebookResultLabel.color = Color.green;
			
			this.FacebookResultLabel.text = Singleton<Strings>.Instance.StringsResources["success"];
			
			// AddMoney credits the reward to the scene state. CountMoney only animates the label,
			// so if the scene count is still running, both coroutines add to initialMoney and the
			// label ends at the sum.
			Singleton<SceneState>.Instance.AddMoney(this.facebookPresent);
			
			this.StartCoroutine(this.CountMoney(this.facebookPresent));
			
			Singleton<Flurry>.Instance.AddFacebookResultEvent(FacebookResult.Success, "No error");
		}
	
		this.FacebookResultLabel.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		
		this.FacebookResultLabel.gameObject.SetActive(true);
	}
	
	public virtual void HangarClick() {
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		// Scores are saved before the delayed scene load.
		Singleton<SceneState>.Instance.SaveScores();
		
		this.StartCoroutine(this.LoadScene("Hangar"));
	}
	
	public virtual void StarMapClick() {
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		Singleton<SceneState>.Instance.SaveScores();
		
		this.StartCoroutine(this.LoadScene("StarMap"));
	}
	
	public virtual void MainMenuClick() {
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		Singleton<SceneState>.Instance.SaveScores();
		
		this.StartCoroutine(this.LoadScene("MainMenu"));
	}
	
	public void PublishFacebookClick() {
		Singleton<Flurry>.Instance.AddActionAfterWinEvent("PublishFacebook");
		
		this.FacebookButton.SetActive(false);
		
		this.FacebookLoader.SetActive(true);
		
		Singleton<FacebookAndroidPublisher>.Instance.PublishOnFacebook(this.PublishFacebookResponse);
	}
	
	/// <summary>
	/// Unloads unused assets, waits 0.3 s and then loads the scene. With withLoadingScene set, it
	/// stores the target in GameState.NextLevel and loads AsteroidsLoading instead.
	/// </summary>
	protected IEnumerator LoadScene(string sceneName, bool withLoadingScene = false) {
		Resources.UnloadUnusedAssets();
		
		yield return new WaitForSeconds(0.3f);
		
		if (withLoadingScene) {
			Singleton<GameState>.Instance.NextLevel = sceneName;
			Application.LoadLevel("AsteroidsLoading");
		} else {
			Application.LoadLevel(sceneName);
		}
	}
	
	/// <summary>
	/// After a 0.5 s wait, adds one unit every 0.15 s, so 90 coins take about 14 s. The coin sound
	/// plays when i is 0, 3, 6 and so on, that is on every third step.
	/// </summary>
	private IEnumerator CountMoney(int cant, bool helpPanel = false) {
		yield return new WaitForSeconds(0.5f);
		
		for (var i = 0; i < cant; i++) {
			this.initialMoney++;
			
			this.TotalMoneyLabel.text = this.initialMoney.ToString();
			
			this.moneyTransform.localScale = this.moneyScale;
			
			if (i % 3 == 0) Singleton<AudioManager>.Instance.PlaySound(AudioKey.Coins, 5f);
			
			yield return new WaitForSeconds(0.15f);
		}
		
		if (helpPanel) this.HelpPanel.ShowHelpPanel();
	}
	
	private IEnumerator ShowFacebookButton() {
		// After 2 s, hides the error label and makes the publish button available again.
		yield return new WaitForSeconds(2f);
		
		this.FacebookResultLabel.gameObject.SetActive(false);
		
		this.FacebookButton.SetActive(true);
	}
}
