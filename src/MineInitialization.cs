/*
 * Plays the intro animation and checks each frame for it to stop, then sets the scene to preparing
 * half a second later.
 */
using System.Collections;
using UnityEngine;

public class MineInitialization : MonoBehaviour
{
	public Animation InitSceneAnimation;

	private bool initialized;

	private void Start()
	{
		this.InitSceneAnimation.Play();
	}

	private void Update()
	{
		if (this.initialized)
		{
			return;
		}
		if (!this.InitSceneAnimation.isPlaying)
		{
			base.StartCoroutine("SetInitialized");
			// Setting the flag means the coroutine starts only once.
			this.initialized = true;
		}
	}

	private IEnumerator SetInitialized()
	{
		yield return new WaitForSeconds(0.5f);
		Singleton<SceneState>.Instance.SetPreparing();
	}
}
