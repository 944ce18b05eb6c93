using UnityEngine;

/// <summary>
/// Rotate the loader
/// </summary>
public class LoaderRotation : MonoBehaviour
{
	/// <summary>
	/// Reference for the transform
	/// </summary>
	private Transform thisTransform;
	
	/// <summary>
	/// Preload parameters
	/// </summary>
	private void Start()
	{
		//References
		thisTransform = transform;
	}
	
	/// <summary>
	/// Update the loader rotation
	/// </summary>
	private void Update()
	{
		//Rotate loader around
		thisTransform.Rotate(new Vector3(0f, 0f, -100f * Time.deltaTime));
	}
}
