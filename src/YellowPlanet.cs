/*
 * Sets up the planet's UI from GameState.MineLevel at start. The arrow stays only at level 1, the
 * button is hidden below level 1, and OffPlanet is hidden above level 0. For example, level 0
 * hides both the arrow and the button and keeps OffPlanet.
 */
using UnityEngine;

public class YellowPlanet : MonoBehaviour {
	
	public GameObject Arrow;
	
	public GameObject Button;
	
	public UILabel ButtonLabel;
	
	public GameObject OffPlanet;
	
	#region MonoBehaviour
	private void Start () {
		if (Singleton<GameState>.Instance.MineLevel != 1) this.Arrow.SetActive(false);
		
		if (Singleton<GameState>.Instance.MineLevel < 1) this.Button.SetActive(false);
		
		if (Singleton<GameState>.Instance.MineLevel > 0) this.OffPlanet.SetActive(false);
		
		this.ButtonLabel.text = Singleton<Strings>.Instance.StringsResources["level"] + " " + 
		                        Singleton<GameState>.Instance.MineLevel.ToString();
	}
	#endregion
}
