/*
 * Moves its object forward along its own z axis at 20 units per second.
 */
using UnityEngine;

public class ProjectileImpact : MonoBehaviour {

    private Transform thisTransform;

    private void Start() {
        thisTransform = transform;
    }

    private void Update() {
        thisTransform.Translate(new Vector3(0, 0, Time.deltaTime * 20)); 
    }

}
