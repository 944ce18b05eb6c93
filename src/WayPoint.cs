/*
 * Component holding a single public Taken flag on a scene object.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour {

	public bool Taken;
}
