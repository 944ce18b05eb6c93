/*
 * Flies the ship in along its local z axis during the Initializing scene state and grows it to
 * full size, then moves the scene to Preparing. The object hides itself in Awake and only animates
 * after Init reactivates it. The starting scale is read in Awake, before any growth. Movement is
 * fast down to a braking point, slow until world z reaches zero, then snaps to the local origin.
 */
using UnityEngine;

namespace Assets.Scripts.Cannon {
    public class InitializeShip : MonoBehaviour {
        private Transform thisTransform;
        private GameObject thisGameObject; 
        private const float _hyperSpeed = 100;
        private const float _slowSpeed = 2;
        private const float _brakingPoint = 7;
        private const float _scaleRatio = 4;
        private bool _init;
        private float _scale;

        private void Awake() {
            thisTransform = transform;
            thisGameObject = gameObject;
            gameObject.SetActive(false);
            _scale = thisTransform.localScale.x;
        }

        public void Init() {
            thisGameObject.SetActive(true);
            _init = true;
        }

        private void Update() {
            if (Singleton<SceneState>.Instance.CurrentState != StateScenes.Initializing || !_init) {
                return;
            }
            // Above local z 7 the ship closes at 100 units per second, about 1.67 units a frame at
            // 60 fps.
            if (thisTransform.localPosition.z > _brakingPoint) {
                thisTransform.localPosition = new Vector3(0, 0, thisTransform.localPosition.z - Time.deltaTime * _hyperSpeed);
            } else {
                if (thisTransform.localPosition.z <= _brakingPoint && thisTransform.position.z > 0) {
                    thisTransform.localPosition = new Vector3(0, 0, thisTransform.localPosition.z - Time.deltaTime * _slowSpeed);
                } else {
                    // Once world z is no longer positive, the ship is pinned at the local origin.
                    // SetPreparing is called on each frame this branch runs while the state still
                    // reads Initializing.
                    thisTransform.localPosition = Vector3.zero;
                    Singleton<SceneState>.Instance.SetPreparing();
                }
            }

            // Scale grows by 4 per second and is capped at 1, so a ship starting at scale 0
            // reaches full size in a quarter second.
            _scale += _scaleRatio * Time.deltaTime;
            if (_scale > 1) {
                _scale = 1;
            }
            thisTransform.localScale = new Vector3(_scale, _scale, _scale);
        }
    }
}
