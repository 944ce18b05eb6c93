/*
 * Drives the raptor's Animator bool parameters from a status value and answers animation events.
 * Attack events damage the ship object found in Start, and sound events play clips with the
 * distance from the raptor to the ship's last sampled position. A coroutine started in Start
 * resamples that position every three seconds until the scene reaches Detonating, so the distance
 * used for sounds can lag by up to three seconds. Impact is a short pulse that is set true and
 * cleared half a second later by its own coroutine.
 */
using System.Collections;
using UnityEngine;

public class RaptorAnimationManager : MonoBehaviour
{
    public Animator animator;
    /// <summary>
    /// Located once in Start; both the position sampler and AttackEvent dereference it, so such an
    /// object must exist in the scene.
    /// </summary>
    private Assets.Scripts.Cannon.RecibeDamage shipDamage;

    private Transform thisTransform;
    private Vector3 shipPosition;

    /// <summary>
    /// Damage dealt to the ship by each AttackEvent that passes the Ready check.
    /// </summary>
    private int AttackPoints = 8;

    private void Awake()
    {
        // Fetched in Awake, so it is ready before any Start runs.
        animator = GetComponent<Animator>();

    }

    private void Start()
    {
        shipDamage =
            FindObjectOfType(typeof(Assets.Scripts.Cannon.RecibeDamage)) as
            Assets.Scripts.Cannon.RecibeDamage;

        thisTransform = transform;
        StartCoroutine(GetShipPosition());
    }

    private IEnumerator GetShipPosition()
    {
        while (true)
        {
            // Once detonation begins the loop ends and shipPosition stays at its last sample.
            if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating)
                break;
           

            shipPosition = shipDamage.transform.position;
            yield return new WaitForSeconds(3.0f);
        }
    }


    public void SetStatus(RaptorStaus newStatus)
    {
        switch (newStatus)
        {
            case RaptorStaus.Idle:
                animator.SetBool("Walk", false);
                animator.SetBool("Attack", false);
                animator.SetBool("Run", false);
                break;
            case RaptorStaus.Walk:
                animator.SetBool("Run", false);
                animator.SetBool("Attack", false);
                animator.SetBool("Walk", true);
                break;
            case RaptorStaus.Run:
            // Exit plays the same animation as Run; Walk keeps whatever value it had.
            case RaptorStaus.Exit:
                animator.SetBool("Run", true);
                animator.SetBool("Attack", false);
                break;
            case RaptorStaus.Atack:
                animator.SetBool("Attack", true);
                animator.SetBool("Run", false);
                break;
            case RaptorStaus.Death:
                // Only Death is set; Walk, Run and Attack keep their previous values.
                animator.SetBool("Death", true);
                break;


        }
    }

    public void SetImpact()
    {
        animator.SetBool("Impact", true);
        // Each call starts its own timer, so calls at 0 s and 0.3 s both end with Impact cleared
        // at 0.5 s.
        StartCoroutine(RemoveImpact());
    }

    private IEnumerator RemoveImpact()
    {
        yield return new WaitForSeconds(0.5f);

        animator.SetBool("Impact", false);
    }
	
	//EVENTOS ATTACK
    public void AttackEvent(int number)
    {
        // Damage applies only in Ready, so attack events fired while paused or detonating do
        // nothing.
        if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready)
        {
            shipDamage.Damage(AttackPoints);
        }
    }

    public void RaptorImpactEvent(int number)
    {
        // The raptor-to-ship distance goes to PlaySound as its second argument.
        Singleton<AudioManager>.Instance.PlaySound(AudioKey.RaptorImpact, GetDistance());
    }

    public void RaptorGrunido1Event(int number)
    {
        Singleton<AudioManager>.Instance.PlaySound(AudioKey.RaptorGrunido1, GetDistance());
    }

    public void RaptorGrunido2Event(int number)
    {
        Singleton<AudioManager>.Instance.PlaySound(AudioKey.RaptorGrunido2, GetDistance());
    }

    public void RaptorStepEvent(int number)
    {
    }

    private float GetDistance()
    {
        return Vector3.Distance(thisTransform.position, shipPosition);
    }
}
