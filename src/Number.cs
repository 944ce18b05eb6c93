using UnityEngine;

public class Number : MonoBehaviour {

    private Transform thisTransform;

    private void Start() {
        thisTransform = transform;
    }

    private void Update() {
        thisTransform.localPosition = new Vector3(thisTransform.position.x, (thisTransform.position.y + Time.deltaTime), thisTransform.position.z);
    }

}
