/*
 * Runs the settings screen. Start shows a check mark for each of the music, sound effects and
 * location flags that equals 1, turns on the privacy image for the system language and localises
 * the labels. Each toggle flips its flag and updates the check mark, and the music toggle also
 * starts or stops the hangar music. Escape and the main menu button go back to MainMenu.
 */
using UnityEngine;
using System.Collections;

public class SettingsPanel : MonoBehaviour 
{
	public GameObject CheckMusic;
	public GameObject CheckSoundEffects;
	public GameObject CheckLocation;
	public UIButton PrivacyButton;
	public GameObject PrivacyEs;
	public GameObject PrivacyEn;
	public GameObject PrivacyFr;
	public GameObject PrivacyIt;
	public GameObject PrivacyDe;
	public GameObject PrivacyPo;
	
	public UILabel TitleLabel;
	public UILabel MusicLabel;
	public UILabel SoundEffectsLabel;
	public UILabel LocationLabel;
	public UILabel MainMenuLabel;
	
	void Start () 
	{
		// Only the value 1 counts as on; any other value hides the check mark.
		CheckMusic.SetActive(Singleton<Settings>.Instance.Music == 1 ? true : false);
		CheckSoundEffects.SetActive(Singleton<Settings>.Instance.SoundEffects == 1 ? true : false);
		CheckLocation.SetActive(Singleton<Settings>.Instance.Location == 1 ? true : false);
		
		SetPrivacyButton();
		SetLabels();
		
		Singleton<AudioManager>.Instance.PlayMusic(AudioKey.HangarMusic);
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			Singleton<AudioManager>.Instance.PlayMusic(AudioKey.HangarMusic);
		}
	}
	
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevel("MainMenu");
		}
	}
	
	private void SetLabels()
	{
		Vector3 settingsScale = new Vector3(0.7f, 0.7f, 1f);
		MusicLabel.text = Singleton<Strings>.Instance.StringsResources["music"];
		SoundEffectsLabel.text  = Singleton<Strings>.Instance.StringsResources["soundEffects"];
		LocationLabel.text  = Singleton<Strings>.Instance.StringsResources["locationServices"];
		TitleLabel.text = Singleton<Strings>.Instance.StringsResources["settings"];
		MainMenuLabel.text = Singleton<Strings>.Instance.StringsResources["mainMenu"];
		
		MusicLabel.transform.localScale = settingsScale;
		SoundEffectsLabel.transform.localScale = settingsScale;
		LocationLabel.transform.localScale = settingsScale;
		TitleLabel.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
		MainMenuLabel.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
	}
	
	/// <summary>
	/// Spanish, French, Italian, German and Portuguese get their own privacy object, and any other
	/// language falls back to English. The chosen object becomes the button's tween target, so the
	/// button's tween acts on the visible one.
	/// </summary>
	private void SetPrivacyButton()
	{
		switch(Application.systemLanguage)
		{
			case(SystemLanguage.Spanish):
				PrivacyEs.SetActive(true);
				PrivacyButton.tweenTarget = PrivacyEs;
				break;
			case(SystemLanguage.French):
				PrivacyFr.SetActive(true);
				PrivacyButton.tweenTarget = PrivacyFr;
				break;
			case(SystemLanguage.Italian):
				PrivacyIt.SetActive(true);
				PrivacyButton.tweenTarget = PrivacyIt;
				break;
			case(SystemLanguage.German):
				PrivacyDe.SetActive(true);
				PrivacyButton.tweenTarget = PrivacyDe;
				break;
			case(SystemLanguage.Portuguese):
				PrivacyPo.SetActive(true);
				PrivacyButton.tweenTarget = PrivacyPo;
				break;
			default:
				PrivacyEn.SetActive(true);
				PrivacyButton.tweenTarget = PrivacyEn;
				break;
		}
	}
	
	public void MusicClick()
	{
		// 1 becomes 0 and any other value becomes 1.
		Singleton<Settings>.Instance.Music = Singleton<Settings>.Instance.Music == 1 ? 0 : 1;
		CheckMusic.SetActive(Singleton<Settings>.Instance.Music == 1 ? true : false);
		
		// Music starts only when it is not already playing, so switching it on never restarts a
		// running track.
		if(Singleton<Settings>.Instance.Music == 1 && !Singleton<AudioManager>.Instance.MusicIsPaying)
			Singleton<AudioManager>.Instance.PlayMusic(AudioKey.HangarMusic);
		else if(Singleton<Settings>.Instance.Music != 1)
			Singleton<AudioManager>.Instance.StopMusic();
	}
	
	public void SoundEffectsClick()
	{
		Singleton<Settings>.Instance.SoundEffects = Singleton<Settings>.Instance.SoundEffects == 1 ? 0 : 1;
		CheckSoundEffects.SetActive(Singleton<Settings>.Instance.SoundEffects == 1 ? true : false);
	}
	
	public void LocationClick()
	{
		Singleton<Settings>.Instance.Location = Singleton<Settings>.Instance.Location == 1 ? 0 : 1;
		CheckLocation.SetActive(Singleton<Settings>.Instance.Location == 1 ? true : false);
	}
	
	/// <summary>
	/// Opens the privacy page in the external browser; unlike the other buttons, it plays no click
	/// sound.
	/// </summary>
	public void PrivacyClick()
	{
		Application.OpenURL("http://studio.example/Supremacy/Privacy.aspx");
	}
	
	public void MainMenuClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		StartCoroutine(LoadMainMenu());
	}
	
	/// <summary>
	/// Waits 0.3 seconds after the click sound before loading MainMenu.
	/// </summary>
	IEnumerator LoadMainMenu()
	{
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("MainMenu");	
	}
}
