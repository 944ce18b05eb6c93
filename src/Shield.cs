/*
 * Each frame, fills a slider with the scene's shield points as a fraction of the initial shield;
 * for example, 30 of 120 shows 0.25.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class Shield : MonoBehaviour 
{
	private UISlider _slider;
	public UILabel ShieldLabel;
	
	void Awake ()
	{
		_slider = GetComponent<UISlider>();
	}
	
	void Start()
	{
		ShieldLabel.text = Singleton<Strings>.Instance.StringsResources["shield"];
		ShieldLabel.transform.localScale = new Vector3(0.5f, 0.7f, 1f);
	}
	
	void Update ()
	{
		_slider.value = Singleton<SceneState>.Instance.ShieldPoints / Singleton<SceneState>.Instance.InitialShielPoints;
		
		//Hack for issue with small number
		if(_slider.value < 0)
		{
			// Negative shield points would give a negative ratio, and this clamps it to an empty
			// bar.
			_slider.value = 0f;
		}
	}
}
