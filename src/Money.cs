using UnityEngine;

/// <summary>
/// Show the money of the scene
/// </summary>
[RequireComponent(typeof(UILabel))]
public class Money : MonoBehaviour
{
	private UILabel _label;

	private void Awake()
	{
		//Instance
		_label = GetComponent<UILabel>();
	}

	private void Update()
	{
		//Set the label value
		_label.text = Singleton<SceneState>.Instance.SceneMoney.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
