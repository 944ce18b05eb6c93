using UnityEngine;

namespace Assets.Scripts.Effects {
    public class PropulsionScript : MonoBehaviour {

        private void Update() {
            if (Singleton<SceneState>.Instance.CurrentState != StateScenes.Detonating)
                renderer.enabled = false;
        }
    }
}
