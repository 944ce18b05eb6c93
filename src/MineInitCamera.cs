/*
 * Keeps a camera aimed at Target each frame. The object named EndCamera snaps to face it, and any
 * other object eases toward it.
 */
using UnityEngine;

public class MineInitCamera : MonoBehaviour {
    public Transform Target;
    private Transform thisTransform;
    private bool endCamera;

	private void Start () {
	    thisTransform = transform;
        endCamera = name == "EndCamera";
	}

	private void Update () {
        if (Target == null) {
            return;
        }
        if (endCamera) {
            thisTransform.LookAt(Target);
        } else {
            Quaternion rot = Quaternion.LookRotation(Target.position - thisTransform.position);
            // Slerp with t = 4 × deltaTime closes about a fifteenth of the remaining angle per
            // frame at 60 fps.
            thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, rot, Time.deltaTime * 4);
        }
	}
}
