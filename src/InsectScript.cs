/*
 * Holds the state of one pooled insect enemy. InsectManager fills the public target fields and
 * calls Init, which builds a four-step route of first target, second target, a random candidate
 * and the final target. ThisDestroy plays the death effects, swaps to the death renderer and pays
 * money. It then removes the enemy from SceneState and, three seconds later, returns the object to
 * the insects pool.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Cannon;
using UnityEngine;
using PathologicalGames;

public class InsectScript : Enemy
{
	// Inspector vars
	public SkinnedMeshRenderer ThisRenderer;
	public MeshRenderer DeathRenderer;
	public Transform FirstTarget;
	public Transform SecondTarget;
	public Transform FinalTarget;
	public List<Transform> PossibleTarget;
	public Transform ExitTarget1;
	public Transform ExitTarget2;
	public int AtackPoints;
	public float DefensePoints;
	public int DestructionMoney;
	public GameObject NumberEffect;
	public GameObject DoubleNumberEffect;
	public GameObject DeathEffect;

	public RecibeDamage Ship;

	// Private vars
	public Transform[] targets;
	public int indexTarget;
	protected string lastTargetName;
	protected float speed = 8.0f;
	protected Transform thisTransform;
	protected GameObject thisGameObject;
	protected Animation thisAnimation;
	protected bool atack;
	protected bool death;
	protected Transform target;
	protected float defensePoints;

	#region Start and Init

	// Use this for initialization
	void Start()
	{
		// MineLevel is an integer, so the division truncates. Level 7 gives a speed of 8 + 2 = 10,
		// and levels 1 and 2 leave it at 8.
		speed += Singleton<GameState>.Instance.MineLevel / 3; 
		thisTransform = transform;
		thisGameObject = gameObject;
		thisAnimation = animation;
	}

	/// <summary>
	/// Init resets the per-spawn route and health. If PossibleTarget is empty, Random.Range(0, 0)
	/// returns 0 and the list index throws.
	/// </summary>
	public void Init()
	{
		targets = new Transform[4];
		targets[0] = FirstTarget;
		targets[1] = SecondTarget;
		targets[2] = PossibleTarget[Random.Range(0, PossibleTarget.Count)];
		targets[3] = FinalTarget;
		indexTarget = 0;
		target = targets[indexTarget];
		// Health is copied from the inspector value, so each spawn starts at full DefensePoints
		// while the inspector field stays unchanged.
		defensePoints = DefensePoints;
		lastTargetName = string.Empty;
	}

	#endregion

	#region Points

	protected void ThisDestroy()
	{
		if (DeathEffect)
		{
			Instantiate(DeathEffect, new Vector3(thisTransform.position.x, thisTransform.position.y + 2,
												thisTransform.position.z), thisTransform.rotation);
		}

		if (NumberEffect)
		{
			var effect = (GameObject)Instantiate(Singleton<Improvements>.Instance.DoublePoints ? DoubleNumberEffect : NumberEffect,
												 new Vector3(thisTransform.position.x,
															 thisTransform.position.y + 8,
															 thisTransform.position.z),
															 thisTransform.rotation);

			// The number effect removes itself after two seconds, independently of the insect's
			// own three-second despawn.
			Destroy(effect, 2);
		}

		ThisRenderer.enabled = false;

		if (DeathRenderer)
		{
			DeathRenderer.enabled = true;
		}
		
		death = true;
		atack = false;

		Singleton<AudioManager>.Instance.PlaySound(AudioKey.InsectDeath, thisTransform.position.z + 10);
		Singleton<SceneState>.Instance.AddMoney(Singleton<Improvements>.Instance.DoublePoints ? DestructionMoney * 2 : DestructionMoney);
		// The enemy count drops at once, although the body stays in the scene for three more
		// seconds before going back to the pool.
		Singleton<SceneState>.Instance.RemoveEnemy();
		StartCoroutine(Death());
	}

	IEnumerator Death()
	{
		yield return new WaitForSeconds(3);
		PoolManager.Pools[ConstValues.InsectsPool].Despawn(thisTransform);
	}

	#endregion
}
