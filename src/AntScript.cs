/*
 * Drives a pooled insect that walks a list of waypoints toward the ship, bites it for a while,
 * then leaves by an exit point. Update turns and moves it toward the current target each frame
 * unless it is dead, attacking or paused. OnTriggerEnter either advances the waypoint or starts an
 * attack. An attack runs two coroutines side by side: Atack bites once a second while atack holds,
 * and Exit later sets exiting, clears atack and picks an exit target. OnSpawned resets the state
 * and subscribes to scene changes, and OnDespawned unsubscribes.
 */
using System.Collections;
using UnityEngine;
using PathologicalGames;

public class AntScript : InsectScript {

   /// <summary>
   /// Set when the ant leaves after an attack. It stops a second ship contact from starting another
   /// attack and stops a pending bite. The next waypoint clears it.
   /// </summary>
   private bool exiting;
    private BoxCollider thisCollider;

    private void Update() {
        if (death || atack || target == null || Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause) {
            return;
		}

        var targetRotation = Quaternion.LookRotation(target.position - thisTransform.position);
        // A Slerp factor of deltaTime*3 closes a fraction of the remaining angle each frame; at 60
        // fps that is 3/60, about 5%, so the ant turns gradually.
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, Time.deltaTime * 3);
        thisTransform.Translate(Vector3.forward * (Time.deltaTime * speed));
        // Local y is pinned to 0 so the ant stays on its ground plane whatever height the target
        // has.
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, 0, thisTransform.localPosition.z);
        // Pitch is zeroed because LookRotation toward a target at another height would tilt the
        // body.
        if (thisTransform.localRotation.eulerAngles.x != 0) {
            var localRotation = thisTransform.localRotation.eulerAngles;
            thisTransform.localRotation = Quaternion.Euler(0, localRotation.y, localRotation.z);
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (atack || death) {
		    return;
        }

        // The name check ignores re-entering the waypoint just taken. indexTarget stops at the
        // last index, so extra waypoint hits keep the final target instead of running past the
        // array.
        if (other.tag == "TargetPoint" && other.name != lastTargetName) {
            exiting = false;
		    lastTargetName = other.name;
		    if (indexTarget < targets.Length - 1)
                indexTarget++;

            target = targets[indexTarget];
		} else if (other.tag == "Ship" && !exiting) {
		    atack = true;
            thisAnimation.Play("LiftTail");
            // Both coroutines are started by name; this is what lets SceneStateChanged stop Atack
            // with StopCoroutine("Atack").
            StartCoroutine("Exit");
            StartCoroutine("Atack");
        }
	}

    private void OnSpawned() {
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
        indexTarget = 0;
        ThisRenderer.enabled = true;
        DeathRenderer.enabled = false;
        death = false;
        atack = false;

        // The collider is cached on first spawn and re-enabled on every spawn, because Damage
        // disables it when the ant dies.
        if (thisCollider == null)
		    thisCollider = GetComponent<BoxCollider>();
        
        thisCollider.enabled = true;

	    // Lowers the tail in case the last life ended mid-attack, then switches to walking 0.4 s
	    // later.
	    if (thisAnimation != null)
		    StartCoroutine(ResetAnimations());
	}

    private IEnumerator ResetAnimations() {
        thisAnimation.Play("LowerTail");
        yield return new WaitForSeconds(0.4f);
        thisAnimation.Play("Walk");
	}


    private void OnDespawned() {
        Messenger.RemoveListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
	}

    private void SceneStateChanged(SceneStateChangedEventArgs e) {
        // On Detonating the ant stops attacking, heads back to FirstTarget and is destroyed after
        // 5 s instead of returning to the pool.
        if (e.NewState == StateScenes.Detonating) {
		    atack = false;
		    target = FirstTarget;
            Destroy(thisGameObject, 5);
            StopCoroutine("Atack");
            if (!thisAnimation.IsPlaying("Walk"))
                thisAnimation.Play("Walk");
        }
	    else if (e.NewState == StateScenes.Pause && thisAnimation.IsPlaying("Walk")) {
            thisAnimation.Stop("Walk");
        }
	    else if (e.NewState == StateScenes.Ready && !atack) {
            thisAnimation.Play("Walk");
		}
	}
    
    private IEnumerator Atack() {
        while (atack && !death) {
            // The pause is waited out both before and after the 1 s delay, so a pause during the
            // delay holds back the bite until play resumes. After Exit clears atack, one more pass
            // can still reach the bite check, and exiting blocks it.
            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
                yield return new WaitForSeconds(0.1f);

            yield return new WaitForSeconds(1); 

            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
                yield return new WaitForSeconds(0.1f);

            if (!exiting && !death) {
                thisAnimation.Play("Bite");
                Ship.Damage(AtackPoints);
            }
        }
	}

    private IEnumerator Exit() {
        while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            yield return new WaitForSeconds(0.1f);

        // Four seconds of attack, not counting pauses before and after, at one bite a second.
        yield return new WaitForSeconds(4);
        
        while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            yield return new WaitForSeconds(0.1f);

        if (!death) {
            exiting = true;
            thisAnimation.Play("LowerTail");
		    atack = false;
		    // Restarts waypoint progress from the second entry for the way out. The exit target is
		    // ExitTarget1 when world x is negative, otherwise ExitTarget2.
		    indexTarget = 1;
		    target = thisTransform.position.x < 0 ? ExitTarget1 : ExitTarget2;

            yield return new WaitForSeconds(0.5f);
            
            if (!death) 
                animation.Play("Walk");
        }
	}

    /// <summary>
    /// Always returns true. Example: with defensePoints 3, a hit of 2 leaves 1, plays the impact
    /// sound and spawns DeathEffect 1.5 units up as hit feedback. A second hit of 2 gives -1, calls
    /// ThisDestroy and disables the collider so no more triggers fire.
    /// </summary>
    public override bool Damage(float points) {
        if (death)
		    return true;

        defensePoints = defensePoints - points;
        if (defensePoints > 0) {
		    Singleton<AudioManager>.Instance.PlaySound(AudioKey.InsectImpact, thisTransform.position.z);
		    Instantiate(DeathEffect, new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z), thisTransform.rotation);
		    return true;
		}

       ThisDestroy();
	   thisCollider.enabled = false;

	 	return true;
	}

}
