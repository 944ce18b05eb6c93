using System.Collections;
using UnityEngine;

/// <summary>
/// Set the text and load level
/// </summary>
public class Loading : MonoBehaviour
{
	/// <summary>
	/// Reference for label
	/// </summary>
	private UILabel label;
	private string text;
	private int count;
	
	/// <summary>
	/// Preload parameters
	/// </summary>
	private void Start()
	{
		label = GetComponent<UILabel>();
		
		//Set label
		text = Singleton<Strings>.Instance.StringsResources["loading"];
		
		//Start animation
		StartCoroutine(UpdateText());
		
		//Load new level
		Application.LoadLevelAsync(Singleton<GameState>.Instance.NextLevel);
	}
	
	/// <summary>
	/// Update the text
	/// </summary>
	private IEnumerator UpdateText()
	{
		// The loop never ends on its own and stops only when the loading scene is unloaded, which
		// destroys this component and its coroutine.
		while(true)
		{
			yield return new WaitForSeconds(0.4f);

			// Count cycles 0, 1, 2, 3, 0 every 0.4 seconds, so the label shows zero to three dots
			// and one full cycle takes 1.6 seconds.
			if(count == 1)
			{
				label.text = string.Format("{0}.", text);
				count = 2;
			}
			
			else if(count == 2)
			{
				label.text = string.Format("{0}..", text);
				count = 3;
			}
			
			else if(count == 3)
			{
				label.text = string.Format("{0}...", text);
				count = 0;
			}

			else
			{
				label.text = text;
				count = 1;
			}
		}
	}
}
