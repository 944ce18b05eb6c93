using UnityEngine;

/// <summary>
/// Clase que identifica un enemigo
/// </summary>
public class Enemy : MonoBehaviour
{

	/// <summary>
	/// Recibir un damage general, que puede o no devolver un elemento a instanciar
	/// </summary>
	/// <param name="points"></param>
	public virtual bool Damage(float points)
	{
		return true;
	}

	public virtual GameObject CustomDamage(float points)
	{
		return null;
	}

}
