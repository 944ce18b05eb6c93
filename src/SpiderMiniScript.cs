/*
 * Drives a small ground enemy that walks to a waypoint, then toward a scene object found by name,
 * and on touching the ship damages it from a coroutine until the scene changes state or the enemy
 * dies. Instances come from a pool: OnSpawned resets health, flags, renderers and collider and
 * subscribes to scene-state messages, and OnDespawned unsubscribes. The spawner must set
 * FirstTarget, ExitTarget and Ship before calling Init. The death and atack flags gate Update, the
 * trigger handler and the attack loop alike.
 */
using System.Collections;
using Assets.Scripts.Cannon;
using PathologicalGames;
using UnityEngine;

public class SpiderMiniScript : Enemy
{
    public Transform FirstTarget;
    public Transform ExitTarget;
    public Transform FinalTarget;
    public RecibeDamage Ship;
    public int AtackPoints;
    /// <summary>
    /// Starting health, copied into defensePoints on every spawn; Damage subtracts from the copy so
    /// this value stays the reset source.
    /// </summary>
    public int DefensePoints;
    public int DestructionMoney;
    public GameObject NumberEffect;
    public GameObject DoubleNumberEffect;
    public GameObject DeathEffect;
    public SkinnedMeshRenderer ThisRenderer;
    public MeshRenderer DeathRenderer;
    private Transform thisTransform;
    private GameObject thisGameObject;
    private Animation thisAnimation;
    private Transform target;
    private bool atack;
    private bool death;
    private float speed = 7;
    private float defensePoints;
    private Transform directionTarget;
    private BoxCollider thisCollider;

    private void Start ()
    {
        thisTransform = transform;
        thisGameObject = gameObject;
        thisAnimation = animation;
        // Looked up once by exact object name; OnTriggerEnter switches to it after the first
        // waypoint.
        directionTarget = GameObject.Find("SpiderMiniDirectionPoint").transform;
    }
	
    public void Init()
    {
        // Must run after FirstTarget is assigned, because target takes the value FirstTarget holds
        // now; until then Update does nothing since target is null.
        target = FirstTarget;
    }

	private void Update ()
	{
        if (death || atack || !target || Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
	    {
	        return;
	    }

        var targetRotation = Quaternion.LookRotation(target.position - thisTransform.position);
        // Turns a fixed fraction of the remaining angle each frame: with a 0.02 s frame the factor
        // is 0.06, so 6% of the gap closes, giving an eased turn.
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, Time.deltaTime * 3);
        thisTransform.Translate(Vector3.forward * (Time.deltaTime * speed));
        // Pins local height to 0 and strips pitch so aiming at a raised or lowered target never
        // lifts or tilts the spider off its ground plane.
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, 0, thisTransform.localPosition.z);
        if (thisTransform.localRotation.eulerAngles.x != 0)
        {
            var angles = thisTransform.localRotation.eulerAngles;
            thisTransform.localRotation = Quaternion.Euler(0, angles.y, angles.z);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (atack || death)
        {
            return;
        }

        // Only a waypoint hit while still heading to FirstTarget redirects; later TargetPoint
        // triggers do nothing because target no longer equals FirstTarget.
        if (other.tag == "TargetPoint" && target == FirstTarget)
        {
            target = directionTarget;
        }
        else if (other.tag == "Ship" && !atack)
        {
            atack = true;
            thisAnimation.Play("PreparingAtack");
            // Started by name so StopCoroutine("Atack") in SceneStateChanged can stop it; Unity
            // stops coroutines by string only when they were started by string.
            StartCoroutine("Atack");
        }
    }

    private void OnSpawned()
    {
        // Pooled instances are reused, so each spawn subscribes and OnDespawned unsubscribes;
        // without that pairing a reused instance would collect duplicate handlers.
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
        ThisRenderer.enabled = true;
        DeathRenderer.enabled = false;
        death = false;
        atack = false;
        if (!thisCollider)
        {
            thisCollider = GetComponent<BoxCollider>();
        }
        thisCollider.enabled = true;
        defensePoints = DefensePoints;
        if (thisAnimation)
        {
            thisAnimation.Play("Walk");
        }
    }

    private void OnDespawned()
    {
        Messenger.RemoveListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
    }

    private void SceneStateChanged(SceneStateChangedEventArgs e)
    {
        if (e.NewState == StateScenes.Detonating)
        {
            atack = false;
            target = ExitTarget;
            // Detonation sends the spider toward ExitTarget and removes the object after five
            // seconds rather than returning it to the pool.
            Destroy(thisGameObject, 5);
            StopCoroutine("Atack");
            if (!thisAnimation.IsPlaying("Walk"))
            {
                thisAnimation.Play("Walk");    
            }
        }
        else if (e.NewState == StateScenes.Pause && thisAnimation.IsPlaying("Walk"))
        {
            thisAnimation.Stop("Walk");
        }
        else if (e.NewState == StateScenes.Ready && !atack)
        {
            thisAnimation.Play("Walk");
        }
    }

    protected void ThisDestroy(float deathEffectY = 2)
    {
        if (DeathEffect)
        {
            Instantiate(DeathEffect, new Vector3(thisTransform.position.x, thisTransform.position.y + deathEffectY, thisTransform.position.z), thisTransform.rotation);
        }

        if (NumberEffect)
        {
            var obj = (GameObject)Instantiate(NumberEffect, new Vector3(thisTransform.position.x, thisTransform.position.y + 8f, thisTransform.position.z), thisTransform.rotation);

            Destroy(obj, 2);
        }

        Singleton<AudioManager>.Instance.PlaySound(AudioKey.InsectImpact, thisTransform.position.z);
        ThisRenderer.enabled = false;
        if (DeathRenderer)
        {
            DeathRenderer.enabled = true;
        }

        death = true;
        // The reward doubles while the double-points improvement is active, for example
        // DestructionMoney 10 pays 20.
        Singleton<SceneState>.Instance.AddMoney(Singleton<Improvements>.Instance.DoublePoints ? DestructionMoney * 2 : DestructionMoney);
        Singleton<SceneState>.Instance.RemoveEnemy();
        StartCoroutine(Death());
        thisCollider.enabled = false;
    }

    private IEnumerator Death()
    {
        yield return new WaitForSeconds(3);

        PoolManager.Pools[ConstValues.InsectsPool].Despawn(thisTransform);
    }

    private IEnumerator Atack()
    {
        while (atack && !death)
        {
            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            {
                // Holds the loop in 0.1 s steps while paused, checked both before and after the
                // wind-up.
                yield return new WaitForSeconds(0.1f);
            }

            if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating)
            {
                break;
            }

            // One cycle takes about 1.1 s: a 0.9 s wind-up, then the attack animation starts and
            // the hit lands 0.2 s later.
            yield return new WaitForSeconds(0.9f);

            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating ||
                Singleton<SceneState>.Instance.CurrentState == StateScenes.GameOver)
            {
                break;
            }

            // Re-checked because Damage may have killed the spider during the wind-up.
            if (!death)
            {
                thisAnimation.Play("Atack");
                yield return new WaitForSeconds(0.2f);
                Ship.Damage(AtackPoints);
            }
        }
    }

    /// <summary>
    /// Returns true when the hit kills or the spider was already dead, false while it survives; 5
    /// defense and a 3-point hit leaves 2 and returns false.
    /// </summary>
    public override bool Damage(float points)
    {
        if (death)
        {
            return true;
        }

        defensePoints -= points;
        if (defensePoints <= 0)
        {
            // Passes 1 so the death effect appears one unit above the spider instead of the
            // default two.
            ThisDestroy(1);
            return true;
        }
        return false;
    }
}
