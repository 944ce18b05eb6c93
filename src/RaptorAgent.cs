/*
 * Controls a ground enemy that moves on a NavMesh between named waypoints and charges the ship.
 * Start places it on a random free waypoint and starts EvaluateTarget, which every two to four
 * seconds may turn an idle raptor into a walker or a runner. Damage pushes an idle or walking
 * raptor into a run. Four hits during a run or attack send it away at higher speed, and reaching
 * the ship trigger while running starts the attack. Every state change goes through CurrentStatus
 * to the animation manager. On death the agent and collider stop, and the object is destroyed
 * seven seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class RaptorAgent : Enemy
{
	public float defensePoints = 16;
	public int DestructionMoney = 20;
    public GameObject DamageEffect;
    public GameObject NumberEffect;
    public GameObject DoubleNumberEffect;
    private RaptorStaus currentStatus;
    private Transform shipTarget;
	private Transform shipOrient;
	private NavMeshAgent navigation;
	private Transform[] wayPoints;
	private Transform thisTransform;
	private RaptorAnimationManager animationManager;
	private Transform currentTarget;
    private int impacts;

    /// <summary>
    /// The setter forwards each state to RaptorAnimationManager, so the Set methods change state
    /// through this property to keep the animation in step.
    /// </summary>
    public RaptorStaus CurrentStatus{
		get{
			return currentStatus;
		}
		set{
			currentStatus = value;
			animationManager.SetStatus(value);
		}
	}
	
	void Start () {
		thisTransform = this.transform;
		navigation = GetComponent<NavMeshAgent>();
        var waypoints = FindObjectsOfType(typeof(WayPoint)) as WayPoint[];
        wayPoints = waypoints.Where(w => w.name.Contains("RaptorWayPoint")).Select(w => w.transform).ToArray();
        shipTarget = GameObject.Find("AttackPoint").transform;
		shipOrient = GameObject.Find("SpaceShipVolcano").transform;
		animationManager = GetComponent<RaptorAnimationManager>();
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
        SetInitialPosition();
        StartCoroutine(EvaluateTarget());
	}

    void OnDestroy()
    {
        try
        {
            Messenger.RemoveListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
        }
        catch
        {
            Debug.LogWarning("Remove unknow listener");
        }
    }

    private void SceneStateChanged(SceneStateChangedEventArgs e)
    {
        // On detonation any living raptor walks off to another waypoint, whatever it was doing.
        if (e.NewState == StateScenes.Detonating && currentStatus != RaptorStaus.Death)
        {
            SetWalk();
        }
        else if (e.NewState == StateScenes.Pause)
        {
            animationManager.animator.enabled = false;
            navigation.enabled = false;
        }
        else if(e.NewState == StateScenes.Ready && e.OldState == StateScenes.Pause)
        {
            animationManager.animator.enabled = true;
            // A dead one keeps its agent off, as SetDeath left it, so the body does not walk away.
            if (currentStatus == RaptorStaus.Death)
            {
                return;
            }
            navigation.enabled = true;
            // Re-applies the destination lost while the agent was off: the current waypoint if
            // there is one, otherwise the ship for a runner.
            if (currentTarget != null)
            {
                navigation.destination = currentTarget.position;
            }
            else if(currentStatus == RaptorStaus.Run)
            {
                navigation.destination = shipTarget.position;
            }
        }
    }

    void Update()
    {
        if (currentStatus == RaptorStaus.Atack && Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready)
        {
            Quaternion lookRotation = Quaternion.LookRotation(shipOrient.position - thisTransform.position);
            // A factor of 50 per second gives about 0.83 at 60 frames per second, so it almost
            // snaps to face the ship.
            thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, lookRotation, Time.deltaTime * 50f);
        }
    }
	
	private void SetInitialPosition()
	{
		
        Transform wayPoint;
        WayPoint point;
        do
        {
            // Picks at random again until it finds a point that is not Taken, then claims it so no
            // two raptors start on the same point.
            wayPoint = wayPoints[UnityEngine.Random.Range(0, wayPoints.Length)];
            point = wayPoint.GetComponent<WayPoint>();
        }
        while (point.Taken);
        point.Taken = true;

        thisTransform.position = wayPoint.localPosition;
        // Storing the start point as the target lets the first SetWalk exclude it.
        currentTarget = wayPoint;
	}
	
	IEnumerator EvaluateTarget()
	{
        // Checked only after each wait, so a dead raptor's loop ends at its next wake-up.
        while(currentStatus != RaptorStaus.Death)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
            if (currentStatus == RaptorStaus.Idle && Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready)
            {   
                int number =  UnityEngine.Random.Range(0,100);
                // Range excludes 100: 0 to 40 stays idle, 41 to 80 walks and 81 to 99 runs,
                // roughly 41, 40 and 19 percent.
                if(number > 40 && number <= 80)
                    SetWalk();
                else  if(number > 80)
                {
                    SetRun();
                    Singleton<AudioManager>.Instance.PlaySound(AudioKey.RaptorRun,thisTransform.position.z);
                }
            }
        }
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("TargetPoint"))
		{
			// Waypoints are matched by name, so passing through another TargetPoint on the way
			// does not stop a walk or an exit.
			if((currentStatus == RaptorStaus.Walk || currentStatus == RaptorStaus.Exit) && other.name == currentTarget.name)
			{
				SetIdle();
			}
		}
		
		if(other.CompareTag("Ship"))
		{
			if(currentStatus == RaptorStaus.Run)
			{
				SetAtack();
			}
		}
	}
	
	public override GameObject CustomDamage(float points)
	{
        if (currentStatus == RaptorStaus.Death)
            return DamageEffect;

		defensePoints -= points;
		// With the default 16 points, four hits of 4 bring it to 0, and the fourth hit kills.
		if(defensePoints <= 0){
			GameObject numberEffect = Singleton<Improvements>.Instance.DoublePoints ? DoubleNumberEffect : NumberEffect;
			Instantiate(numberEffect,new Vector3(thisTransform.position.x,thisTransform.position.y + 17,thisTransform.position.z),thisTransform.rotation);
			SetDeath();
            Singleton<SceneState>.Instance.AddMoney(Singleton<Improvements>.Instance.DoublePoints ? DestructionMoney * 2 : DestructionMoney);
		}else if(currentStatus == RaptorStaus.Idle || currentStatus == RaptorStaus.Walk)
		{
            animationManager.SetImpact();
			SetRun();
		}else if(currentStatus == RaptorStaus.Run || currentStatus == RaptorStaus.Atack)
		{
			// SetRun resets impacts, so this counts the hits since the run began; the fourth one
			// sends the raptor away.
			if(++impacts >= 4)
			{
                animationManager.SetImpact();
				SetExit();
			}
		}

		return DamageEffect;
	}
	
	private void SetWalk()
	{
        try
        {
		    // Excludes the current waypoint by name; after a run currentTarget is null, so any
		    // waypoint may be chosen. If no candidate remains, indexing the empty list throws, and
		    // the catch leaves the raptor as it was.
		    var restWayPoints = (currentTarget != null)
				? wayPoints.Where(w => w.name != currentTarget.name).ToList()
				: wayPoints.ToList();
			currentTarget = restWayPoints[UnityEngine.Random.Range(0,restWayPoints.Count)];
			navigation.destination = currentTarget.position;
			CurrentStatus = RaptorStaus.Walk;
			navigation.speed = 12;
        }catch { }
	}
	
	private void SetIdle()
	{
		
		// Setting the destination to its own position stops the agent in place.
		navigation.destination = thisTransform.position;
		CurrentStatus = RaptorStaus.Idle;
		Debug.Log("objetivo");
		
	}
	
	private void SetRun()
	{
		navigation.destination = shipTarget.position;
		CurrentStatus = RaptorStaus.Run;
        // Run speed grows with the volcano level: level 10 gives 25 + 5 = 30.
        navigation.speed = 25 + (Singleton<GameState>.Instance.VolcanoLevel * 0.5f);
		impacts = 0;
		// Clearing the target makes a resume after pause aim at the ship and lets the next SetWalk
		// pick any waypoint.
		currentTarget = null;
		Debug.Log("run");
	}
	
	
	private void SetAtack()
	{
		navigation.destination = thisTransform.position;
		CurrentStatus = RaptorStaus.Atack;
		Debug.Log("run");
	}
	
	private void SetExit()
	{
		// Any waypoint may be chosen, Taken or not; reaching it makes the raptor idle again
		// through OnTriggerEnter.
		currentTarget = wayPoints[UnityEngine.Random.Range(0,wayPoints.Length)];
        navigation.speed = 30 + (Singleton<GameState>.Instance.VolcanoLevel * 0.5f);
		navigation.destination = currentTarget.position;
		CurrentStatus = RaptorStaus.Exit;
	}
	
	private void SetDeath()
	{
		// The agent goes off so the body stays put, and the collider goes off so it takes no
		// further triggers.
		navigation.enabled = false;
		CurrentStatus = RaptorStaus.Death;
		GetComponent<BoxCollider>().enabled = false;
		StartCoroutine(DeathEnemy());
	}
	
	private IEnumerator DeathEnemy()
	{
		// The body stays seven seconds before the enemy count drops and the object is destroyed.
		yield return new WaitForSeconds(7);
        Singleton<SceneState>.Instance.RemoveEnemy();
		Destroy(gameObject);
	}
}
