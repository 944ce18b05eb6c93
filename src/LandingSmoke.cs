/*
 * Grows the particle size of a smoke effect every frame and hides the object once the scene
 * reaches Preparing, dropping its scene-change listener at that point. OnDestroy removes the
 * listener again for objects destroyed before that.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleAnimator))]
public class LandingSmoke : MonoBehaviour {

    private ParticleAnimator particleAnimator;
    private float initY;

    private void Awake() {
        particleAnimator = GetComponent<ParticleAnimator>();
    }

    private void Start() {
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
    }

    private void SceneStateChanged(SceneStateChangedEventArgs e) {
        if (e.NewState == StateScenes.Preparing) {
            Messenger.RemoveListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
            gameObject.SetActive(false);
        }
    }

    private void Update() {
        // sizeGrow itself rises by 2 per second, so particle growth speeds up over time.
        particleAnimator.sizeGrow += Time.deltaTime * 2;
    }

    private void OnDestroy() {
        // Past Preparing the listener is already removed, and the second removal's complaint is
        // not an error.
        try {
            Messenger.RemoveListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
        } catch {
        }
    }

}
