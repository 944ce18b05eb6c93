/*
 * Runs the star map. It plays the star map music, again after a resume, and each planet button
 * stores its level in GameState.NextLevel. It then loads the shared AsteroidsLoading scene after
 * half a second. Escape goes to MainMenu with the same delay.
 */
using UnityEngine;
using System.Collections;

public class StarMap : MonoBehaviour 
{
	void Start ()
	{
		Singleton<AudioManager>.Instance.PlayMusic(AudioKey.StarMapMusic);
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			Singleton<AudioManager>.Instance.PlayMusic(AudioKey.StarMapMusic);
		}
	}
	
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			StartCoroutine("LoadScene", "MainMenu");
		}
	}
	
	public void AsteroidsEarthClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		Singleton<GameState>.Instance.NextLevel = "Asteroids";
		// All three planet buttons load the same scene; only the NextLevel value differs.
		StartCoroutine("LoadScene", "AsteroidsLoading");
	}
	
	public void MineYellowClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		Singleton<GameState>.Instance.NextLevel = "Mine";
		StartCoroutine("LoadScene", "AsteroidsLoading");
	}
	
	public void MineRedClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		Singleton<GameState>.Instance.NextLevel = "Volcano";
		StartCoroutine("LoadScene", "AsteroidsLoading");
	}
	
	IEnumerator LoadScene(string sceneName)
	{
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel(sceneName);	
	}
}
