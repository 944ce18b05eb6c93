/*
 * Hides the arrow when the asteroids level exceeds 1 and labels the button with the localized
 * "level" string and that number.
 */
using UnityEngine;

public class EarthPlanet : MonoBehaviour
{
	public GameObject Arrow;

	public UILabel ButtonLabel;

	private void Start()
	{
		if (Singleton<GameState>.Instance.AsteroidsLevel > 1)
		{
			this.Arrow.SetActive(false);
		}
		this.ButtonLabel.text = Singleton<Strings>.Instance.StringsResources["level"] + " " + Singleton<GameState>.Instance.AsteroidsLevel;
	}
}
