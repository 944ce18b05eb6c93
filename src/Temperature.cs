/*
 * Each frame, fills a slider with the current temperature as a fraction of the maximum; for
 * example, 45 of 90 gives 0.5.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class Temperature : MonoBehaviour 
{
	private UISlider _slider;
	
	void Awake ()
	{
		_slider = GetComponent<UISlider>();
	}
	
	void Update ()
	{
		_slider.value = Singleton<TemperatureState>.Instance.CurrentTemperature / Singleton<TemperatureState>.Instance.MaxTemperature;
		
		//Hack for issue with small number
		if(_slider.value < 0.01f)
		{
			// Keeps a 0.01 sliver visible instead of letting the bar empty or go negative.
			_slider.value = 0.01f;
		}
	}
}
