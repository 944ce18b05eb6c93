/*
 * Holds a Tapado flag that panels set while they are shown, virtual so subclasses can override it.
 */
using UnityEngine;

public class Tapable : MonoBehaviour 
{
	public virtual bool Tapado { get; set; }
}
