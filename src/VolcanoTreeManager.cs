/*
 * Turns on the extra trees only on devices with more than 700 MB of memory and below volcano level
 * 8.
 */
using UnityEngine;

public class VolcanoTreeManager : MonoBehaviour
{
	public GameObject HighMemoryTrees;

	private void Start()
	{
		if (SystemInfo.systemMemorySize > 700 && Singleton<GameState>.Instance.VolcanoLevel < 8)
		{
			this.HighMemoryTrees.SetActive(true);
		}
	}
}
