using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager the hangar help panel
/// </summary>
public class HangarHelpPanel : MonoBehaviour
{
	/// <summary>
	/// Label in center of scene
	/// </summary>
	public UILabel HelpLabel1;
	public UILabel HelpLabel2;
	public UILabel HelpLabel3;
	public UILabel HelpLabel4;
	public UILabel ButtonYesLabel;
	public UILabel ButtonNoLabel;

	private TweenScale tweenScale;

	public List<Tapable> TapablePanel;

	/// <summary>
	/// Preload parameters
	/// </summary>
	private void Start()
	{
		tweenScale = GetComponent<TweenScale>();
		
		gameObject.SetActive(false);
		
		//Set text of labels
		SetLabels();
	}

	private void Update()
	{
		// Escape closes the panel the same way as the No button, except that "ShowHangarHelp" is
		// left unset, so the panel can be offered again.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			gameObject.SetActive(false);
			
			foreach (Tapable tapable in TapablePanel)
				tapable.Tapado = false;
		}
	}
	
	public void ShowHelpPanel()
	{
		//Set text of labels
		SetLabels();

		//Activate GameObject
		gameObject.SetActive(true);
		
		//Play animation
		tweenScale.Reset();
		tweenScale.Play();
		
		
		// Each listed Tapable gets Tapado set while the panel is open, and every path that hides
		// the panel sets it back to false.
		foreach(Tapable tapable in TapablePanel)
			tapable.Tapado = true;
	}
	
	/// <summary>
	/// Set all labels
	/// </summary>
	private void SetLabels()
	{
		HelpLabel1.text = Singleton<Strings>.Instance.StringsResources["HangarHelpLabel1"];
		HelpLabel2.text = Singleton<Strings>.Instance.StringsResources["HangarHelpLabel2"];
		HelpLabel3.text = Singleton<Strings>.Instance.StringsResources["HangarHelpLabel3"];
		HelpLabel4.text = Singleton<Strings>.Instance.StringsResources["HangarHelpLabel4"];

		Vector3 labelScale = new Vector3(0.7f, 0.7f, 1f);
		
		HelpLabel1.transform.localScale = labelScale;
		HelpLabel2.transform.localScale = labelScale;
		HelpLabel3.transform.localScale = labelScale;
		HelpLabel4.transform.localScale = labelScale;
		
		
		ButtonYesLabel.text = Singleton<Strings>.Instance.StringsResources["yes"];
		ButtonNoLabel.text = Singleton<Strings>.Instance.StringsResources["no"];

		Vector3 buttonScale = new Vector3(2.8f, 0.8f, 1f);
		
		ButtonYesLabel.transform.localScale = buttonScale;
		ButtonNoLabel.transform.localScale = buttonScale;
	}
	
	/// <summary>
	/// Load the hangar
	/// </summary>
	public void YesClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		// Storing 1 under "ShowHangarHelp" happens before the scene change starts, so the choice
		// is recorded even though this object is torn down by the load.
		PlayerPrefs.SetInt("ShowHangarHelp", 1);
		
		StartCoroutine(LoadHangar());
	}
	
	/// <summary>
	/// Hide the help panel
	/// </summary>
	public void NoClick()
	{
		//Play sound
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		
		//Set PlayerPref
		PlayerPrefs.SetInt("ShowHangarHelp", 1);
		
		//Hide panel
		gameObject.SetActive(false);
		
		foreach (Tapable tapable in TapablePanel)
			tapable.Tapado = false;
	}
	
	protected IEnumerator LoadHangar()
	{
		// Unused assets are released first, and the 0.3 second wait lets the click sound play
		// before the Hangar scene replaces this one.
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("Hangar");
	}
}
