/*
 * Turns joystick movement into cannon aim while the scene is Ready: horizontal input yaws this
 * object and vertical input pitches the Cannons transform. The handler joins the static joystick
 * event on enable and leaves it on disable and destroy, so an inactive object gets no moves.
 */
using UnityEngine;

namespace Assets.Scripts.Cannon {
    public class CannonMovementScript : MonoBehaviour {
        
        #region Public Member

        public float Sensitivity = 1;
        public float XRange = 50;
        public float YRange = 30;

        public Transform Cannons;

        public Camera Camera;

        #endregion

        #region Private Member

        private float _rotationY;
        private Transform thisTransform;

        #endregion

        private void Start() {
            thisTransform = transform;
        }

        private void OnEnable() {
            EasyJoystick.On_JoystickMove += EasyJoystick_On_JoystickMove;            
        }

        private void OnDisable() {
            EasyJoystick.On_JoystickMove -= EasyJoystick_On_JoystickMove;
        }

        private void OnDestroy() {
            EasyJoystick.On_JoystickMove -= EasyJoystick_On_JoystickMove;
        }

        private void EasyJoystick_On_JoystickMove(MovingJoystick move) {
            if (Singleton<SceneState>.Instance.CurrentState != StateScenes.Ready) {
                return;
            }

            // With the default XRange of 50, the +180 offset adds 9000 degrees, exactly 25 turns,
            // so x = 0 faces forward and x = 0.5 adds 25 degrees.
            var xRotation = move.joystickAxis.x + 180;
            // Vertical input is negated before scaling, so y = 1 with the default YRange of 30
            // gives a pitch of -30 degrees about X.
            var yRotation = -move.joystickAxis.y;

            thisTransform.localEulerAngles = new Vector3(0, XRange * xRotation, 0);
            Cannons.localEulerAngles = new Vector3(YRange * yRotation, 0, 0);
        }
    }
}
