/*
 * Drives a flying enemy that follows waypoints two units per second faster than the base speed,
 * attacks the ship from a coroutine, and on death falls to the ground with growing speed.
 * OnSpawned resets health, flags, fall speed and collider for pooled reuse and subscribes to
 * scene-state messages. Pausing during an attack stops the coroutine outright and Ready restarts
 * it, so each resume begins a fresh cycle. Detonation or game over calls SetDestroying, which
 * flies the wasp toward FirstTarget and destroys it after five seconds.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class WaspScript : InsectScript
{
    private float localSpeed;
    private float fallSpeed;
    private CapsuleCollider thisCollider;

    private void Update ()
    {
        // death is tested after this return so a dead wasp keeps falling, though a paused scene
        // freezes the fall too.
        if (atack || !target || Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
        {
            return;
        }

        if (death)
        {
            if (thisTransform.position.y > 0.2f)
            {
                // Falls faster each frame: fallSpeed starts at 5 and grows by 100 per second, so
                // after 0.1 s it is about 15 units per second.
                thisTransform.Translate(Vector3.down * Time.deltaTime * fallSpeed);
                fallSpeed += Time.deltaTime * 100;
            }
            else
            {
                // Snaps to height 0 once at or below 0.2 so the body rests on the ground instead
                // of sinking past it.
                thisTransform.position = new Vector3(thisTransform.position.x, 0, thisTransform.position.z);
            }
            return;
        }

        var targetRotation = Quaternion.LookRotation(target.position - thisTransform.position);
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, Time.deltaTime * 3);
        // No height or pitch clamp here, so the wasp can climb or dive toward its target.
        thisTransform.Translate(Vector3.forward * (Time.deltaTime * localSpeed));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (atack || death)
        {
            return;
        }

        // A repeated trigger name is ignored, and the index stops at the last waypoint.
        if (other.tag == "TargetPoint" && other.name != lastTargetName)
        {
            lastTargetName = other.name;
            if (indexTarget < targets.Length - 1)
            {
                indexTarget++;
            }
            target = targets[indexTarget];
        }
        else if (other.tag == "Ship" && !atack)
        {
            atack = true;
            // The Atack animation starts at once; the coroutine times its hits against that clip's
            // length.
            thisAnimation.Play("Atack");
            StartCoroutine("Atack");
        }
    }

    private void OnSpawned()
    {
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
        ThisRenderer.enabled = true;
        if (DeathRenderer)
        {
            DeathRenderer.enabled = false;
        }
        death = false;
        atack = false;
        // Computed on each spawn from the inherited speed, for example a speed of 7 gives 9 units
        // per second.
        localSpeed = speed + 2;
        // Reset here because the death fall grows fallSpeed without bound.
        fallSpeed = 5;
        if (!thisCollider)
        {
            thisCollider = GetComponent<CapsuleCollider>();
        }
        thisCollider.enabled = true;
        defensePoints = DefensePoints;
        if (thisAnimation)
        {
            thisAnimation.Play("Fly");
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
            StopCoroutine("Atack");
            SetDestroying();
        }
        else if (e.NewState == StateScenes.Pause && thisAnimation.IsPlaying("Fly"))
        {
            thisAnimation.Stop("Fly");
        }
        else if (e.NewState == StateScenes.Pause && atack)
        {
            // The attack is stopped, not held, while paused; the Ready branch below restarts both
            // animation and coroutine from the top of a cycle.
            thisAnimation.Stop("Atack");
            StopCoroutine("Atack");
        }
        else if (e.NewState == StateScenes.Ready && !atack)
        {
            thisAnimation.Play("Fly");
        }
        else if (e.NewState == StateScenes.Ready && atack)
        {
            thisAnimation.Play("Atack");
            StartCoroutine("Atack");
        }
    }

    private void SetDestroying()
    {
        atack = false;
        target = FirstTarget;
        Destroy(thisGameObject, 5);
        if (!thisAnimation.IsPlaying("Fly"))
        {
            thisAnimation.Play("Fly");
        }
    }

    /// <summary>
    /// Each cycle lands one hit 0.3 s in, then waits out the rest of the Atack clip, so with a 1 s
    /// clip the wasp hits once per second.
    /// </summary>
    private IEnumerator Atack()
    {
        while (atack && !death)
        {
            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating ||              
                Singleton<SceneState>.Instance.CurrentState == StateScenes.GameOver)
            {
                SetDestroying();
                break;
            }

            yield return new WaitForSeconds(0.3f);
            
            if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating ||
                Singleton<SceneState>.Instance.CurrentState == StateScenes.GameOver)
            {
                SetDestroying();
                break;
            }
            
            // A hit applies only while Ready; in any other state the cycle still waits out the
            // clip without damage.
            if (!death && Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready)
            {
                Ship.Damage(AtackPoints);
            }
            yield return new WaitForSeconds(thisAnimation["Atack"].length - 0.3f);
        }
    }

    /// <summary>
    /// Returns true whether or not the hit kills; a surviving hit spawns DeathEffect offset by -2
    /// on z and plays the impact sound.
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
            // The collider is disabled before ThisDestroy so no further trigger or hit reaches the
            // falling body.
            thisCollider.enabled = false;
            ThisDestroy();
            return true;
        }

        Instantiate(DeathEffect, new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z - 2), thisTransform.rotation);
        Singleton<AudioManager>.Instance.PlaySound(AudioKey.InsectImpact, thisTransform.position.z);

        return true;
    }
}
