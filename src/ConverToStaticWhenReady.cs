/*
 * Marks its GameObject static once the scene reaches the Ready state, listening for scene state
 * changes from Start.
 */
using UnityEngine;

public class ConverToStaticWhenReady : MonoBehaviour
{
	private void Start()
	{
		Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, this.SceneStateChanged);
	}

	private void SceneStateChanged(SceneStateChangedEventArgs e)
	{
		if (e.NewState == StateScenes.Ready)
		{
			// Removing the listener first stops later state changes from running this handler
			// again.
			Messenger.RemoveListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, this.SceneStateChanged);
			base.gameObject.isStatic = true;
		}
	}
}
