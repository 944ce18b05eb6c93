/*
 * Asks the player whether to replace local progress with remote user data. Start hides the panel,
 * so it appears only once ShowOldDataPanel is called. That call shows Yes and No and sets
 * TapablePanel.Tapado to true. Yes sends a request to WebManager, and GetRemoteUserDataResponse
 * either shows an error and restores the buttons or copies the remote values into Improvements and
 * GameState. No, Escape and a successful response all hide the panel, clear Tapado and call
 * SaveUserData.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Manager the old data panel
/// </summary>
[RequireComponent(typeof(TweenScale))]
public class OldDataPanel : MonoBehaviour
{
	/// <summary>
	/// Label in center of scene
	/// </summary>
	public UILabel DataDetected1;
	public UILabel DataDetected2;
	public UILabel DataDetected3;
	public UILabel YesLabel;
	public UILabel NoLabel;
	
	public GameObject Loader;
	public GameObject ErrorLabel;

	public Tapable TapablePanel;
	
	private TweenScale tweenScale;

	/// <summary>
	/// Preload parameters
	/// </summary>
	private void Start()
	{
		// Start runs while the object is still active, so this reference is set before the panel
		// hides itself below.
		tweenScale = GetComponent<TweenScale>();
		
		ErrorLabel.GetComponent<UILabel>().text = Singleton<Strings>.Instance.StringsResources["error"];
		ErrorLabel.SetActive(false);

		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Handle keys events
	/// </summary>
	private void Update()
	{
		// Escape does the same as No: it hides the panel, clears Tapado and saves the user data.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			gameObject.SetActive(false);
			
			TapablePanel.Tapado = false;
			
			Singleton<WebManager>.Instance.SaveUserData();
		}
	}
	
	public void ShowOldDataPanel()
	{
		//Set text of labels
		SetLabels();
		
		//Activate GameObject
		gameObject.SetActive(true);
		
		// An earlier Yes may have left the loader or the error visible, so the button state is
		// reset each time the panel is shown.
		YesLabel.gameObject.SetActive(true);
		NoLabel.gameObject.SetActive(true);
		Loader.SetActive(false);
		ErrorLabel.SetActive(false);
		
		//Play animation
		tweenScale.Reset();
		tweenScale.Play();
		
		// Tapado stays true while the panel is visible, and every path that hides the panel sets
		// it back to false.
		TapablePanel.Tapado = true;
	}
	
	/// <summary>
	/// Set all labels
	/// </summary>
	private void SetLabels()
	{
		Vector3 scale = new Vector3(0.7f, 0.7f, 1f);
		
		DataDetected1.text = Singleton<Strings>.Instance.StringsResources["DataDetected1"];
		DataDetected2.text = Singleton<Strings>.Instance.StringsResources["DataDetected2"];
		DataDetected3.text = Singleton<Strings>.Instance.StringsResources["DataDetected3"];
		YesLabel.text = Singleton<Strings>.Instance.StringsResources["yes"];
		NoLabel.text = Singleton<Strings>.Instance.StringsResources["no"];
		
		DataDetected1.transform.localScale = scale;
		DataDetected2.transform.localScale = scale;
		DataDetected3.transform.localScale = scale;
	}
	
	/// <summary>
	/// No button click, keep the local data
	/// </summary>
	public void NoClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		//Hide panel
		gameObject.SetActive(false);
		TapablePanel.Tapado = false;
		
		Singleton<WebManager>.Instance.SaveUserData();
	}
	
	/// <summary>
	/// Yes button click, request the remote user data
	/// </summary>
	public void YesClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		// The Yes and No labels are swapped for the loader, and the callback hides the loader
		// again when the response arrives.
		Singleton<WebManager>.Instance.GetRemoteUserData(GetRemoteUserDataResponse);
		
		YesLabel.gameObject.SetActive(false);
		NoLabel.gameObject.SetActive(false);
		Loader.SetActive(true);
		Loader.transform.localScale = new Vector3(1.1f, 1f, 1f);
	}
	
	
	/// <summary>
	/// Get user points data response
	/// </summary>
	private void GetRemoteUserDataResponse(UserAndroid data)
	{
		Loader.SetActive(false);
		
		// On null the panel stays open and HideError brings Yes and No back, so the player can try
		// again or decline.
		if(data == null)
		{
			ErrorLabel.SetActive(true);
			StartCoroutine(HideError());
			return;
		}
		
		Singleton<Improvements>.Instance.ShieldLevel = data.ShieldLevel;
		Singleton<Improvements>.Instance.TemperatureReductionLevel = data.CoolingLevel;
		Singleton<Improvements>.Instance.ReloadTimeLevel = data.ReloadTimeLevel;
		Singleton<Improvements>.Instance.ShotSpeedLevel = data.ShotSpeedLevel;
		Singleton<Improvements>.Instance.DoublePoints = data.DoublePoints;
		// All five improvement values are assigned first and then saved in a single call.
		Singleton<Improvements>.Instance.SaveImprovements();
		
		Singleton<GameState>.Instance.SetMoney(data.Gold);
		Singleton<GameState>.Instance.SaveMoney();
		
		Singleton<GameState>.Instance.SetPoints(data.Points);
		Singleton<GameState>.Instance.SavePoints();
		
		Singleton<GameState>.Instance.UserName = data.Name;
		
		Singleton<GameState>.Instance.SetLevels(data.AsteroidsLevel, data.MineLevel, data.VolcanoLevel);
		
		gameObject.SetActive(false);
		TapablePanel.Tapado = false;

		// Local state is now overwritten, so it is saved the same way as on the No path.
		Singleton<WebManager>.Instance.SaveUserData();
	}
	
	private IEnumerator HideError()
	{
		// The error stays visible for two seconds before the buttons return.
		yield return new WaitForSeconds(2);
		
		ErrorLabel.SetActive(false);
		YesLabel.gameObject.SetActive(true);
		NoLabel.gameObject.SetActive(true);
	}
}
