/*
 * Sets up the volcano planet from VolcanoLevel: the arrow shows only at level 1, the button from
 * level 1 up, and the off-planet overlay only at level 0 or below.
 */
using UnityEngine;

public class RedPlanet : MonoBehaviour 
{
	public GameObject Arrow;
	public GameObject Button;
	public UILabel ButtonLabel;
	public GameObject OffPlanet;
	
	void Start () 
	{
		if(Singleton<GameState>.Instance.VolcanoLevel != 1)
		{
			Arrow.SetActive(false);
		}
		
		if(Singleton<GameState>.Instance.VolcanoLevel < 1)
		{
			Button.SetActive(false);
		}
		
		if(Singleton<GameState>.Instance.VolcanoLevel > 0)
		{
			OffPlanet.SetActive(false);
		}
		
		ButtonLabel.text = Singleton<Strings>.Instance.StringsResources["level"] + " " + Singleton<GameState>.Instance.VolcanoLevel;
	}
}
