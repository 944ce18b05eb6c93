using UnityEngine;

public class SU_Planet : MonoBehaviour
{
	/// <summary>
	/// Degrees per second on each axis; (0, 10, 0) turns 10° a second around Y.
	/// </summary>
	public Vector3 planetRotation;			//The speed at which the planets rotate
	
	private Transform _cacheTransform;		//Cache the transform of this object so that it isn't constantly needing to access the 'transform' object
	
	private void Start ()
	{
		_cacheTransform = transform;
	}
	
	private void Update ()
	{
		if (_cacheTransform != null)
		{
			//Rotate the planets at the specified rate and time
			_cacheTransform.Rotate (planetRotation * Time.deltaTime);
		}
	}
}
