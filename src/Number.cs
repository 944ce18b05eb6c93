/*
 * Moves its object up by one local unit per second, caching the transform in Start for use in
 * Update.
 */
using UnityEngine;

public class Number : MonoBehaviour {

    private Transform thisTransform;

    private void Start() {
        thisTransform = transform;
    }

    private void Update() {
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, (thisTransform.localPosition.y + Time.deltaTime), thisTransform.localPosition.z);
    }

}
