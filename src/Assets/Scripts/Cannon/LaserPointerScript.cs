/*
 * Draws a two-point laser line forward from this object, visible only while the scene is Ready.
 */
using UnityEngine;

namespace Assets.Scripts.Cannon {
    [RequireComponent(typeof(LineRenderer))]
    public class LaserPointerScript : MonoBehaviour {

        private LineRenderer _lineRenderer;

        private Transform thisTransform; 

        private void Start() {
            thisTransform = transform;
            _lineRenderer = GetComponent<LineRenderer>();
            // Points are local, so a second point placed along local z follows this object's
            // forward direction.
            _lineRenderer.useWorldSpace = false;
            _lineRenderer.SetVertexCount(2);
        }

        private void Update() {
            if (Singleton<SceneState>.Instance.CurrentState != StateScenes.Ready) {
                _lineRenderer.enabled = false;
                return;
            }

            _lineRenderer.enabled = true;

            RaycastHit hit;

            Physics.Raycast(thisTransform.position, thisTransform.forward, out hit);

            // The line ends at the hit distance, or at 5000 units when the ray hits nothing.
            _lineRenderer.SetPosition(1, hit.collider ? new Vector3(0, 0, hit.distance) : new Vector3(0, 0, 5000f));
        }
    }
}
