/*
 * Runs a panel that returns to the MainMenu scene. Start localizes and shrinks the menu label and
 * plays the hangar music, which starts again when the app resumes from pause. Escape loads the
 * menu at once, while the button loads it after 0.3 seconds.
 */
using System.Collections;
using UnityEngine;

public class AboutPanel : MonoBehaviour
{
	public UILabel MainMenuLabel;

	private void Start()
	{
		this.MainMenuLabel.text = Singleton<Strings>.Instance.StringsResources["mainMenu"];
		this.MainMenuLabel.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		Singleton<AudioManager>.Instance.PlayMusic(AudioKey.HangarMusic);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			Singleton<AudioManager>.Instance.PlayMusic(AudioKey.HangarMusic);
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevel("MainMenu");
		}
	}

	public void MainMenuClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50f);
		base.StartCoroutine(this.LoadMainMenu());
	}

	private IEnumerator LoadMainMenu()
	{
		// The short wait lets the click sound start before the scene changes.
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("MainMenu");
	}
}
