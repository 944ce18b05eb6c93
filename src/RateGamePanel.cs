/*
 * Runs a modal that asks the player to rate the game. It starts hidden; ShowRateGamePanel fills in
 * the localised text, plays a scale tween and sets Tapado on the linked Tapable. Escape, No and
 * Yes each hide it and clear Tapado. Yes also stores the rated flag in PlayerPrefs and calls the
 * review delegate when one is set.
 */
using UnityEngine;

public class RateGamePanel : MonoBehaviour 
{
	public UILabel RateGame1;
	public UILabel RateGame2;
	public UILabel RateGame3;
	public UILabel YesLabel;
	public UILabel NoLabel;
	public Tapable TapablePanel;
	
	private TweenScale tweenScale;
	
	void Start () 
	{
		// The tween is cached before the object deactivates itself, because ShowRateGamePanel uses
		// it after reactivation.
		tweenScale = GetComponent<TweenScale>();
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Update runs only while the panel is active, so Escape closes only an open panel.
	/// </summary>
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			gameObject.SetActive(false);
			TapablePanel.Tapado = false;
		}
	}
	
	public void ShowRateGamePanel()
	{
		SetLabels();
		gameObject.SetActive(true);
		tweenScale.Reset();
		tweenScale.Play();
		TapablePanel.Tapado = true;
	}
	
	private void SetLabels()
	{
		Vector3 scale = new Vector3(0.7f, 0.7f, 1f);
		
		RateGame1.text = Singleton<Strings>.Instance.StringsResources["RateGame1"];
		RateGame2.text = Singleton<Strings>.Instance.StringsResources["RateGame2"];
		RateGame3.text = Singleton<Strings>.Instance.StringsResources["RateGame3"];
		YesLabel.text = Singleton<Strings>.Instance.StringsResources["yes"];
		NoLabel.text  = Singleton<Strings>.Instance.StringsResources["no"];
		
		RateGame1.transform.localScale = scale;
		RateGame2.transform.localScale = scale;
		RateGame3.transform.localScale = scale;
	}
	
	public void NoClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		gameObject.SetActive(false);
		TapablePanel.Tapado = false;
	}
	
	public void YesClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		PlayerPrefs.SetInt(ConstValues.GameRated, 1);
		gameObject.SetActive(false);
		TapablePanel.Tapado = false;
		
		// ShowReviewPage is a delegate that may be unset, so it is called only when assigned.
		if(Singleton<GameState>.Instance.ShowReviewPage!=null)
			Singleton<GameState>.Instance.ShowReviewPage();
	}
}
