/*
 * Shows its renderer only while the scene is Detonating, checking again every frame.
 */
using UnityEngine;

namespace Assets.Scripts.Effects {
    public class PropulsionScript : MonoBehaviour {

        private void Update() {
            renderer.enabled = Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating;
        }
    }
}
