/*
 * Plays the RotateDome animation when the scene enters Preparing and moves the scene to Ready once
 * the animation stops. The listener removes itself on the first Preparing message. The prepared
 * flag makes sure SetReady is called only once.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class Preparing : MonoBehaviour {

    private bool prepared;
    private Animation prepareAnimation;

    private void Awake() {
        prepareAnimation = GetComponent<Animation>();
    }

    private void Start() {
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
    }

    private void SceneStateChanged(SceneStateChangedEventArgs e) {
        if (e.NewState == StateScenes.Preparing) {
            Messenger.RemoveListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
            prepareAnimation.Play("RotateDome");
        }
    }


    private void Update () {
        if (prepared) {
            return;
        }
        // If the clip has already ended or is not playing at all, the state advances on the first
        // Preparing frame.
        if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Preparing &&
            !prepareAnimation.IsPlaying("RotateDome")) {
            prepared = true;
            Singleton<SceneState>.Instance.SetReady();
        }
	}
}
