using System.Collections;
using System.Linq;
using Assets.Scripts.Cannon;
using UnityEngine;

/// <summary>
/// Roaming enemy that runs between waypoints and may charge the ship; it starts moving only when
/// the scene becomes Ready, and it is removed four seconds after death.
/// </summary>
public class AvestruzAgent : Enemy
{
	// Class vars
	private const float attackXLimit = 2;

	// Inspector vars
	public float defensePoints = 8;

	// Private vars
	private bool attackLeft = true;
	private Transform shipTarget;
	private Transform shipOrient;
	private NavMeshAgent navigation;
	private Transform[] wayPoints;
	private Transform thisTransform;
	private Transform currentTarget;
	private int impacts;
	private Animator animator;
	private RecibeDamage shipDamage;
	private bool exit;
	private bool attackRun;
	private float attackX;

	public GameObject DamageEffect;
	public GameObject NumberEffect;
	public GameObject DoubleNumberEffect;
	public int DestructionMoney = 20;

	private int AttackPoints = 3;

	private AvestruzStaus currentStatus;

	// Use this for initialization
	void Start()
	{
		animator = GetComponent<Animator>();
		thisTransform = transform;
		navigation = GetComponent<NavMeshAgent>();

		var pTargets = FindObjectsOfType(typeof(WayPoint)) as WayPoint[];

		// Only WayPoint objects whose name contains "AvestruzWayPoint" are used; if none match,
		// the selection loop in SetInitialPosition cannot pick one.
		wayPoints = pTargets.Where(w => w.name.Contains("AvestruzWayPoint")).Select(w => w.transform).ToArray();
		shipTarget = GameObject.Find("AttackPoint").transform;
		shipOrient = GameObject.Find("SpaceShipVolcano").transform;
		shipDamage = FindObjectOfType(typeof(RecibeDamage)) as RecibeDamage;

		// The listener is removed in OnDestroy; the catch there keeps a failed removal from
		// throwing during teardown.
		Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);

		SetInitialPosition();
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
		if (e.NewState == StateScenes.Ready && e.OldState == StateScenes.Preparing)
		{
			SetRun();
		}

		// Detonating sends every living one back to roaming. This check is separate from the one
		// above, so a Preparing-to-Ready change does not fall through to the pause branches.
		if (e.NewState == StateScenes.Detonating && currentStatus != AvestruzStaus.Death)
		{
			SetRun();
		}

		else if (e.NewState == StateScenes.Pause)
		{
			animator.enabled = false;
			navigation.enabled = false;
		}
		else if (e.NewState == StateScenes.Ready && e.OldState == StateScenes.Pause)
		{
			animator.enabled = true;
			// A dead one keeps its agent off, as SetDeath left it, so the body does not run again.
			if (currentStatus == AvestruzStaus.Death)
			{
				return;
			}
			navigation.enabled = true;

			// On resume the destination is set again, because the agent was disabled while paused.
			if (attackRun)
			{
				navigation.destination = shipTarget.position;
			}
			else if (currentTarget != null)
			{
				navigation.destination = currentTarget.position;
			}
		}
	}

	void Update()
	{
		//Rotacion en la cancha
		if (currentStatus == AvestruzStaus.Atack && Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready)
		{
			Quaternion targetRotation = Quaternion.LookRotation(shipOrient.position - thisTransform.position);
			thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, Time.deltaTime * 25.0f);

			// While attacking, it moves sideways at 10 units per second and turns around at two
			// units either side of attackX. For example, with attackX = 5 it moves back and forth
			// between 3 and 7.
			float movement = attackLeft ? Time.deltaTime * 10 : Time.deltaTime * -10;
			thisTransform.position = new Vector3(thisTransform.position.x + movement, thisTransform.position.y, thisTransform.position.z);

			if (thisTransform.position.x >= attackX + attackXLimit)
			{
				attackLeft = false;
			}
			else if (thisTransform.position.x <= attackX - attackXLimit)
			{
				attackLeft = true;
			}
		}
	}

	#region Utils

	/// <summary>
	/// Obtengo un way point aleatorio y lo pongo como posicion actual. Ese es el primer target.
	/// Si el way point esta ocupado me saco otro.
	/// </summary>
	void SetInitialPosition()
	{
		Transform wayPoint;
		WayPoint spwayPoint;
		do
		{
			// This retries until it finds a free waypoint, so there must be more waypoints than
			// agents or the loop never ends.
			wayPoint = wayPoints[Random.Range(0, wayPoints.Length)];
			spwayPoint = wayPoint.GetComponent<WayPoint>();
		}
		while (spwayPoint.Taken);

		spwayPoint.Taken = true;

		// localPosition is copied into world position, so this assumes the waypoints have no
		// offset parent.
		thisTransform.position = wayPoint.localPosition;

		currentTarget = wayPoint;
	}

	// Evento llamado por animacion
	public void AvestruzIdleEnd(int num)
	{
		EvaluateTarget();
	}

	/// <summary>
	/// Called from an animation event on every attack hit; without a damage receiver it goes back
	/// to roaming instead.
	/// </summary>
	public void AvestruzAttack(int num)
	{
		if (shipDamage)
		{
			shipDamage.Damage(AttackPoints);
		}
		else
		{
			SetRun();
		}
	}

	/// <summary>
	/// 75% de evitar la nave y caer al mar.
	/// 25% de atacar la nave.
	/// </summary>
	void EvaluateTarget()
	{
		// El escenario no esta libre de generar eventos
		if (Singleton<SceneState>.Instance.CurrentState != StateScenes.Ready)
		{
			return;
		}

		// Random.Range(0, 100) returns 0 to 99, so values 0 to 75 give 76 runs and 24 attacks, not
		// 75/25.
		var randVal = Random.Range(0, 100);
		if (randVal <= 75)
		{
			SetRun();
		}
		else
		{
			SetAttackRun();
		}
	}

	/// <summary>
	/// CUando llega al way point, se pone a la espera. Cuando llega a la nave se queda atacando.
	/// Tambien adquiere el way point actual objetivo como el ultimo que se uso.
	/// </summary>
	/// <param name="other"></param>
	void OnTriggerEnter(Collider other)
	{
		// Reaching a waypoint counts only if it is the current target, so passing through other
		// waypoints does not stop the run.
		if (other.CompareTag("TargetPoint") && currentStatus == AvestruzStaus.Run && other.name == currentTarget.name)
		{
			currentStatus = AvestruzStaus.Idle;
			SetAnimation(currentStatus);
		}
		else if (other.CompareTag("Ship") && currentStatus == AvestruzStaus.Run && !exit)
		{
			navigation.destination = thisTransform.position;
			currentStatus = AvestruzStaus.Atack;
			SetAnimation(currentStatus);
			attackX = thisTransform.position.x;
		}
	}

	#endregion

	#region Impact

	/// <summary>
	/// Si no esta en ataque, lo empieza.
	/// </summary>
	public override GameObject CustomDamage(float points)
	{
		// Hits after death still return the effect, but they neither subtract points nor add money
		// a second time.
		if (currentStatus == AvestruzStaus.Death)
		{
			return DamageEffect;
		}

		//Me lo saco de encima
		impacts++;
		defensePoints -= points;

		if (defensePoints <= 0)
		{
			SetDeath();
		}
		else if (attackRun && impacts >= 3)
		{
			SetAnimation(AvestruzStaus.Impact);
			StartCoroutine(RemoveImpact());
			StartCoroutine(RemoveExit());

			exit = true;
			attackRun = false;
			SetRun();
		}
		else if (currentStatus == AvestruzStaus.Idle || currentStatus == AvestruzStaus.Run)
		{
			//Cancelo todo y lo empiezo a correr
			if (!exit && !attackRun)
			{
				SetAnimation(AvestruzStaus.Impact);
				StartCoroutine(RemoveImpact());
				SetAttackRun();
			}
		}

		return DamageEffect;
	}

	/// <summary>
	/// Remuevo la animacion del impacto para que no se vea gracioso.
	/// </summary>
	/// <returns></returns>
	IEnumerator RemoveImpact()
	{
		yield return new WaitForSeconds(0.5f);
		animator.SetBool("AvestruzImpact", false);
	}

	IEnumerator RemoveExit()
	{
		yield return new WaitForSeconds(2);
		exit = false;
	}

	#endregion

	#region Status

	void SetAttackRun()
	{
		navigation.destination = shipTarget.position;
		currentStatus = AvestruzStaus.Run;
		SetAnimation(currentStatus);
		// Speed grows by half a unit per level; for example, at VolcanoLevel 4 it is 30 + 2 = 32.
		navigation.speed = 30 + Singleton<GameState>.Instance.VolcanoLevel * 0.5f;
		attackRun = true;
		impacts = 0;
	}

	void SetRun()
	{
		try
		{
			// Me aseguro de no volver al way point anterior
			var targets = currentTarget != null ? wayPoints.Where(w => w.name != currentTarget.name).ToList() : wayPoints.ToList();
			// Asigno un nuevo target al azar
			currentTarget = targets[Random.Range(0, targets.Count)];
			// Lo persigo
			navigation.destination = currentTarget.position;
			currentStatus = AvestruzStaus.Run;
			navigation.speed = 30 + Singleton<GameState>.Instance.VolcanoLevel * 0.5f;
			SetAnimation(currentStatus);
		}
		catch { }
	}

	/// <summary>
	/// Pongo efecto de numero, asigno muerte y animacion
	/// </summary>
	void SetDeath()
	{
		navigation.enabled = false;
		// The collider is disabled so the dying body no longer takes hits or triggers.
		GetComponent<MeshCollider>().enabled = false;

		Instantiate(Singleton<Improvements>.Instance.DoublePoints ? DoubleNumberEffect : NumberEffect,
			new Vector3(thisTransform.position.x, thisTransform.position.y + 17.0f, thisTransform.position.z),
			thisTransform.rotation);

		currentStatus = AvestruzStaus.Death;
		SetAnimation(currentStatus);
		StartCoroutine(DeathEnemy());

		// With DoublePoints on, the reward is doubled; for example, 20 becomes 40.
		Singleton<SceneState>.Instance.AddMoney(Singleton<Improvements>.Instance.DoublePoints ? DestructionMoney * 2 : DestructionMoney);
	}

	/// <summary>
	/// Se remueve el enemigo luego del tiempo de animacion
	/// </summary>
	IEnumerator DeathEnemy()
	{
		// esperar...
		yield return new WaitForSeconds(4);
		// The enemy count is reduced only after the four-second animation, so the scene sees it
		// alive until then.
		Singleton<SceneState>.Instance.RemoveEnemy();
		Destroy(this.gameObject);
	}

	#endregion

	#region Animations

	private void SetAnimation(AvestruzStaus status)
	{
		switch (status)
		{
			case AvestruzStaus.Run: animator.SetBool("Run", true); animator.SetBool("AvestruzAttack", false); break;
			case AvestruzStaus.Idle: animator.SetBool("Run", false); break;
			case AvestruzStaus.Atack: animator.SetBool("AvestruzAttack", true); break;
			case AvestruzStaus.Death: animator.SetBool("Death", true); animator.SetBool("AvestruzAttack", false); break;
			case AvestruzStaus.Impact: animator.SetBool("AvestruzImpact", true); break;
		}
	}

	#endregion
}
