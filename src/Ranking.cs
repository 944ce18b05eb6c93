/*
 * Runs the world ranking screen. Start localises the fixed labels, shows a loader and asks the web
 * manager for ranking data, with GetRankingResponse as the callback. The response either shows the
 * error label or fills the rows in position order, adds the player's own row and reveals the
 * panel. Escape returns to MainMenu at once; the main menu button does so after 0.3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Ranking : MonoBehaviour 
{
	public UILabel[] NameLabels, PointLabels;
	public UILabel YouNameLabel, YouPositionLabel, YouPointsLabel;
	public UILabel YouLabel, TitleLabel, MainMenuLabel, FullRankingLabel;
	public GameObject Loader;
	public GameObject RankingPanel;
	public GameObject ErrorLabel;
	
	void Start() 
	{
		Loader.SetActive(true);
		RankingPanel.SetActive(false);
		
		ErrorLabel.GetComponent<UILabel>().text = Singleton<Strings>.Instance.StringsResources["error"];
		TitleLabel.text = Singleton<Strings>.Instance.StringsResources["worldRanking"];
		TitleLabel.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		MainMenuLabel.text =  Singleton<Strings>.Instance.StringsResources["mainMenu"];
		MainMenuLabel.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		FullRankingLabel.text =  Singleton<Strings>.Instance.StringsResources["fullRanking"];
		FullRankingLabel.transform.localScale = new Vector3(0.6f, 0.7f, 1f);
		
		ErrorLabel.SetActive(false);
		
		Singleton<WebManager>.Instance.GetRanking(GetRankingResponse);
		Singleton<AudioManager>.Instance.PlayMusic(AudioKey.HangarMusic);
	}
	
	/// <summary>
	/// Restarts the hangar music when the app returns from pause.
	/// </summary>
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
	
	/// <summary>
	/// Null data means the request failed. The loader is hidden in either case, and on failure only
	/// the error label appears.
	/// </summary>
	void GetRankingResponse(RankingData data)
	{
		Loader.SetActive(false);
		if(data == null)
		{
			ErrorLabel.SetActive(true);
			return;
		}
		
		Vector3 rankingTextScale = new Vector3(0.4f, 0.4f, 1f);
		// Sorting by Position makes row i show the i-th best entry whatever order the server
		// sends; the label arrays need at least as many entries as there are items.
		List<RankingItem> items = data.Items.OrderBy(i => i.Position).ToList();
		for (int i = 0; i < items.Count; i++) 
		{
			NameLabels[i].text = items[i].Name;
			NameLabels[i].transform.localScale = rankingTextScale;
			PointLabels[i].text = items[i].Points;
			PointLabels[i].transform.localScale = rankingTextScale;
		}
		
		Vector3 youRankingScale = new Vector3(0.5f, 0.5f, 1f);
		// The player's row takes name and points from local state, and only the position comes
		// from the response, so position 42 shows as "42.".
		YouNameLabel.text = Singleton<GameState>.Instance.UserName;
		YouPointsLabel.text = Singleton<GameState>.Instance.Points.ToString();
		YouPositionLabel.text = data.UserPosition + ".";
		YouLabel.text = Singleton<Strings>.Instance.StringsResources["you"];
		
		YouNameLabel.transform.localScale = youRankingScale;
		YouPointsLabel.transform.localScale = youRankingScale;
		YouPositionLabel.transform.localScale = youRankingScale;
		YouLabel.transform.localScale = youRankingScale;
		
		RankingPanel.SetActive(true);
	}
	
	public void MainMenuClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		StartCoroutine(LoadLevel());
	}
	
	/// <summary>
	/// Opens the full ranking page in the external browser.
	/// </summary>
	public void FullRankingClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		Application.OpenURL("http://supremacy.studio.example");
	}
	
	IEnumerator LoadLevel()
	{
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("MainMenu");	
	}
}
