/*
 * Its Start and Update callbacks have empty bodies, so they change nothing.
 */
using UnityEngine;

public class PerformanceSelectorAgent : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
