/*
 * Shows this object only while the scene state is Ready, hiding it at start and on every other
 * state change.
 */
using UnityEngine;

public class ShowUI : MonoBehaviour
{
	private GameObject thisGameObject;
	
	void Start()
	{
		thisGameObject = this.gameObject;
		Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
		
		thisGameObject.SetActive(false);
	}
	
	void SceneStateChanged(SceneStateChangedEventArgs e)
	{
		gameObject.SetActive(e.NewState == StateScenes.Ready);
	}
}
