/*
 * Sets up a planet button from the volcano level: the arrow shows only at level 1, the button
 * hides below 1, and the label shows the localized "level" text with the number.
 */
using UnityEngine;

public class GrayPlanet : MonoBehaviour
{
	public GameObject Arrow;

	public GameObject Button;

	public UILabel ButtonLabel;

	private void Start()
	{
		if (Singleton<GameState>.Instance.VolcanoLevel != 1)
		{
			this.Arrow.SetActive(false);
		}
		if (Singleton<GameState>.Instance.VolcanoLevel < 1)
		{
			this.Button.SetActive(false);
		}
		this.ButtonLabel.text = Singleton<Strings>.Instance.StringsResources["level"] + " " + Singleton<GameState>.Instance.VolcanoLevel;
	}
}
