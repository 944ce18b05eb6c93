/*
 * Drives a pooled flying enemy. On each spawn it picks the left or right waypoint chain at random
 * and flies from trigger to trigger. After the last waypoint it heads for the ship's attack point.
 * Triggers tagged Player and Ship move it into its pre-attack and attack states, and every state
 * change goes through CurrentStatus so the animator flags follow. Damage lowers its defense
 * points; at zero it dies, pays money and falls to near the ground. Once FallEnd is called, it
 * returns to the pool three seconds later.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using Assets.Scripts.Cannon;

public class PterodactiloAgent : Enemy
{	
	public int DestructionMoney = 10;
	public GameObject DamageEffect;
	public GameObject NumberEffect;
    public GameObject DoubleNumberEffect;
	public float totalDefensePoints = 4f;
	private float defensePoints;
	private int attackPoints = 3;
	private Transform[] WayPointsLeft;
	private Transform[] WayPointsRight;
	private Transform[] path;
	private int pathIndex;
	private Transform thisTransform;
	private Transform currentTarget;
	private Transform shipTarget;
    private Animator animator;
	private float fallSpeed;
	private RecibeDamage shipDamage;
    private MeshCollider thisCollider;
    private PterodactiloStatus currentStatus;

    /// <summary>
    /// Write-only, so every state change also updates the animator; assigning currentStatus
    /// directly would leave the animation out of step with the state.
    /// </summary>
    private PterodactiloStatus CurrentStatus{
        set{
            currentStatus = value;
            SetAnimation(value);
        }
    }
	
	
    private void Awake()
    {
        thisCollider = GetComponent<MeshCollider>();
        // Taken here, since the pool sends OnSpawned before Start on the first spawn.
        animator = GetComponent<Animator>();
        WayPoint[] wayPoints = FindObjectsOfType(typeof(WayPoint)) as WayPoint[];
        IEnumerable<WayPoint> pteroWayPoints = wayPoints.Where(w => w.name.Contains("PteroWayPoint"));
        // Only the names matter here: waypoints containing PteroWayPointL or PteroWayPointR form
        // the two chains, and sorting by name sets the order they are flown in, so the names must
        // sort in route order.
        WayPointsLeft = pteroWayPoints
            .Where(w => w.name.Contains("PteroWayPointL"))
            .OrderBy(w => w.name)
            .Select(w => w.transform)
            .ToArray();
        WayPointsRight = pteroWayPoints
            .Where(w => w.name.Contains("PteroWayPointR"))
            .OrderBy(w => w.name)
            .Select(w => w.transform)
            .ToArray();
    }
	
	void Start()
	{
		thisTransform = this.transform;
		shipTarget = GameObject.Find("AttackPoint").transform;
        shipDamage = FindObjectOfType(typeof(RecibeDamage)) as RecibeDamage;
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
	}

    private void SceneStateChanged(SceneStateChangedEventArgs e){
        // Jumps back to the second waypoint of the chain, which requires each chain to hold at
        // least two points.
        if (e.NewState == StateScenes.Detonating && currentStatus != PterodactiloStatus.Death){
            currentTarget = path[1];
            CurrentStatus = PterodactiloStatus.Fly;
        }else if (e.NewState == StateScenes.Pause){
            animator.enabled = false;
        }else if (e.NewState == StateScenes.Ready && e.OldState == StateScenes.Pause){
            animator.enabled = true;
        }
    }

	private void OnSpawned()
	{
        // Range with ints excludes 100, so 0 to 49 picks the left chain and 50 to 99 the right, an
        // even split.
        path = UnityEngine.Random.Range(0, 100) < 50 ? WayPointsLeft : WayPointsRight;
		pathIndex = 0;
		currentTarget = path[0];
		// Set through the property, so animator flags from an earlier life in the pool are cleared.
		CurrentStatus = PterodactiloStatus.Fly;
		// Pooled instances are reused, so health and fall speed must be reset on every spawn and
		// not only at creation.
		defensePoints = totalDefensePoints;
		fallSpeed = 1;
        // Re-enabled because SetDeath turned it off in the previous life.
        thisCollider.enabled = true;
    }
	
	void Update()
	{
	    if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
	        return;

        if (currentStatus != PterodactiloStatus.Death){
            Quaternion lookRotation = Quaternion.LookRotation(currentTarget.position - thisTransform.position);
	        // A Slerp factor of 1.5 per second turns the body gradually, so it curves toward each
	        // new target instead of snapping.
	        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, lookRotation, (Time.deltaTime)*1.5f);
	    }
		
		if(currentStatus == PterodactiloStatus.Fly || currentStatus == PterodactiloStatus.PreAttack){
			// Speed grows with the volcano level: at level 20 it is 18 + 2 = 20 units per second.
			base.transform.Translate(Vector3.forward*Time.deltaTime*(18 + Singleton<GameState>.Instance.VolcanoLevel*0.1f));
		}else if(currentStatus == PterodactiloStatus.Death){
			// It falls only while above height 1. fallSpeed starts at 1 and gains 100 per second,
			// so after half a second it is near 51.
			if(thisTransform.position.y > 1){
				thisTransform.Translate(Vector3.down * Time.deltaTime * fallSpeed);
				animator.SetFloat("DeathPosition",thisTransform.position.y);
				fallSpeed += Time.deltaTime * 100;
			}

		}
	}
	
	void OnTriggerEnter(Collider other)
	{
	    if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating
            || Singleton<SceneState>.Instance.CurrentState == StateScenes.GameOver)
	        return;

        if (other.CompareTag("TargetPoint")){
            // Past the last waypoint the target becomes the ship, and any later TargetPoint hit
            // keeps it there because pathIndex no longer advances.
            if (pathIndex == path.Length - 1){
			    currentTarget = shipTarget;
            }else{
                currentTarget = path[++pathIndex];
            }
        }else if (other.CompareTag("Player")){
			CurrentStatus =  PterodactiloStatus.PreAttack;
        }else if(other.CompareTag("Ship")){
            CurrentStatus = PterodactiloStatus.Attack;
        }
	}
	
	private void SetAnimation(PterodactiloStatus status)
	{
		switch(status)
		{
			case PterodactiloStatus.PreAttack:
				animator.SetBool("PreAttack",true);
			break;
			case PterodactiloStatus.Attack:
				animator.SetBool("Attack",true);
			break;
			case PterodactiloStatus.Fly:
				animator.SetBool("Attack",false);
                animator.SetBool("PreAttack", false);
				animator.SetBool("Death",false);
			break;
			case PterodactiloStatus.Death:
				animator.SetBool("Death",true);
			break;
		}
	}
	
	public void PterodactiloAttack()
	{
        // If no RecibeDamage was found in Start, it flies back toward the second waypoint instead
        // of attacking.
        if (shipDamage){
	        shipDamage.Damage(attackPoints);
        }else{
            currentTarget = path[1];
            CurrentStatus = PterodactiloStatus.Fly;
        }
	}

    public override GameObject CustomDamage(float points)
	{
        // Hits on a falling body still return the effect, but they neither lower health nor
        // trigger a second death and payout.
        if (currentStatus == PterodactiloStatus.Death)
            return DamageEffect;

		defensePoints -= points;
		
		// With the default 4 points, three hits of 1.5 leave 2.5, then 1, then -0.5, so the third
		// hit kills.
		if(defensePoints <= 0){
			SetDeath();
		}

        return DamageEffect;
	}
	
	private void SetDeath()
	{
        // Turned off first so the falling body raises no more triggers.
        thisCollider.enabled = false;
		CurrentStatus = PterodactiloStatus.Death;
		var numberEffect = (GameObject)Instantiate(
                Singleton<Improvements>.Instance.DoublePoints ? DoubleNumberEffect : NumberEffect, 
				new Vector3(thisTransform.position.x,thisTransform.position.y + 10,thisTransform.position.z),
				thisTransform.rotation);
		Destroy(numberEffect,2f);
        // DoublePoints doubles the reward, so the default 10 becomes 20.
        Singleton<SceneState>.Instance.AddMoney(Singleton<Improvements>.Instance.DoublePoints ? DestructionMoney * 2 : DestructionMoney);
	}
	
	
	public void FallEnd()
	{
		StartCoroutine(Despawn());
	}
	
	/// <summary>
	/// Waits three seconds after the fall ends, then returns the instance to the pool and lowers
	/// the scene's enemy count.
	/// </summary>
	private IEnumerator Despawn()
	{
		yield return new WaitForSeconds(3);
		PoolManager.Pools[ConstValues.PterodactiloPool].Despawn(thisTransform);
        Singleton<SceneState>.Instance.RemoveEnemy();
	}
	
}
