/*
 * Starts a coroutine on Start that waits 5.5 seconds and then sets the scene state to preparing.
 */
using System.Collections;
using UnityEngine;

public class VolcanoInitialization : MonoBehaviour
{
	public Animator InitAnimator;

	private bool initialized;

	private void Start()
	{
		base.StartCoroutine(this.SetInitialized());
	}

	private IEnumerator SetInitialized()
	{
		yield return new WaitForSeconds(5.5f);
		Singleton<SceneState>.Instance.SetPreparing();
	}
}
