/*
 * Plays a scale animation as a state machine run from Update: Init, then Increase, then Fixed,
 * then Decrease. Start sets a fixed local pose at 5% of the maximum scale. Increase grows every
 * axis by 50 units per second until x reaches 30. Fixed holds for 1.5 s and raises Expanded once
 * after 0.4 s. Decrease shrinks every axis until x is at most 2, then destroys the object.
 * Handlers must subscribe before the hold passes 0.4 s.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Effects {
    public class HyperspaceScript : MonoBehaviour {

        private enum EffectAnim { Init, Increase, Fixed, Decrease }

        private const float Ratio = 50;
        private readonly Vector3 _position = new Vector3(2.526627f, 1.930917E-06f, 55.69358f);
        private readonly Vector3 _rotation = new Vector3(90, 182.5257f, 0);
        private readonly Vector3 _maxScale = new Vector3(30, 1, 30);
        private Vector3 _scale;
        private float _fixedTime;
        private EffectAnim _currentEffectAnim;

        public event EventHandler Expanded;

        private void Start() {
            // 5% of the maximum scale gives (1.5, 0.05, 1.5).
            _scale = new Vector3(_maxScale.x * 0.05f, _maxScale.y * 0.05f, _maxScale.z * 0.05f);
            transform.localPosition = _position;
            transform.localEulerAngles = _rotation;
            transform.localScale = _scale;
        }

        private void Update() {
            switch (_currentEffectAnim) {
                case EffectAnim.Init:
                    _currentEffectAnim = EffectAnim.Increase;
                    break;
                case EffectAnim.Increase:
                    Increase();
                    break;
                case EffectAnim.Decrease:
                    Decrease();
                    break;
                case EffectAnim.Fixed:
                    Fixed();
                    break;
            }        
        }

        private void Increase() {
            _scale = new Vector3(_scale.x + (Time.deltaTime * Ratio), _scale.y + (Time.deltaTime * Ratio), _scale.z + (Time.deltaTime * Ratio)); 
            transform.localScale = _scale;
            // Only x is checked. Growing from 1.5 to 30 at 50 units per second takes about 0.57 s.
            if (_scale.x >= _maxScale.x)
                _currentEffectAnim = EffectAnim.Fixed;
        }

        private void Decrease() {
            _scale = new Vector3(_scale.x - (Time.deltaTime * Ratio), _scale.y - (Time.deltaTime * Ratio), _scale.z - (Time.deltaTime * Ratio));
            transform.localScale = _scale;
            // Shrinking from about 30 down to 2 takes about 0.56 s.
            if (_scale.x <= 2)
                Destroy(gameObject);
        }

        private void Fixed() {
            // Raised once, on the frame that passes 0.4 seconds.
            var beforeExpansion = _fixedTime <= 0.4f;
            _fixedTime += Time.deltaTime;
            if (_fixedTime > 0.4f && beforeExpansion && Expanded != null)
                Expanded(null, null);
            // Decrease starts once the total hold time passes 1.5 s.
            if (_fixedTime > 1.5f)
                _currentEffectAnim = EffectAnim.Decrease;
        }

    }
}
