/*
 * Drives a large walking enemy that follows an array of waypoints, attacks the ship from a
 * coroutine, and on death spawns three smaller enemies from the shared pool. Waypoint progress,
 * health, targets and the death and atack flags are inherited state shared by Update, the trigger
 * handler, the attack loop and Damage. Scene-state messages, subscribed in OnSpawned and dropped
 * in OnDespawned, stop the walk animation on pause, resume it on Ready, and on detonation call
 * SetDestroying, which turns the spider toward SecondTarget and destroys it after five seconds.
 * The attack loop also calls SetDestroying when it sees detonation or game over.
 */
using System.Collections;
using Assets.Scripts.Cannon;
using PathologicalGames;
using UnityEngine;

public class SpiderScript : InsectScript
{
    public Transform SpiderMini;
    public Transform MiniCreationPoint;
    public Transform MiniTarget1;
    public Transform MiniTarget2;
    public Transform MiniTarget3;
    private BoxCollider thisCollider;

    private void Update()
    {
        if (death || atack || !target || Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
        {
            return;
        }

        var targetRotation = Quaternion.LookRotation(target.position - thisTransform.position);
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, Time.deltaTime * 3);
        thisTransform.Translate(Vector3.forward * (Time.deltaTime * speed));
        // Keeps the spider on its local ground plane with no pitch, whatever height the target
        // sits at.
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

        // Comparing against lastTargetName keeps one waypoint trigger from advancing the index
        // twice, for example when it is re-entered while turning.
        if (other.tag == "TargetPoint" && other.name != lastTargetName)
        {
            lastTargetName = other.name;
            // The index stops at the last element, so with three waypoints it goes 0, 1, 2 and
            // then keeps returning the third.
            if (indexTarget < targets.Length - 1)
            {
                indexTarget++;
            }

            target = targets[indexTarget];
        }
        else if (other.tag == "Ship" && !atack && Singleton<SceneState>.Instance.CurrentState != StateScenes.Detonating && Singleton<SceneState>.Instance.CurrentState != StateScenes.GameOver)
        {
            // No attack begins during detonation or game over, even if the ship trigger is
            // reached.
            atack = true;
            thisAnimation.Play("PreparingAtack");
            StartCoroutine("Atack");
        }
    }

    private IEnumerator Atack()
    {
        while (atack && !death)
        {
            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Detonation and game over are checked after the 0.9 s wind-up and again 0.2 s into
            // the attack animation, so no hit lands once either state is reached.
            yield return new WaitForSeconds(0.9f);

            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating ||
                Singleton<SceneState>.Instance.CurrentState == StateScenes.GameOver)
            {
                // Game over reaches SetDestroying only through this loop; detonation also reaches
                // it through SceneStateChanged.
                SetDestroying();
                break;
            }

            if (!death)
            {
                thisAnimation.Play("Atack");
                yield return new WaitForSeconds(0.2f);
                if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating ||
                    Singleton<SceneState>.Instance.CurrentState == StateScenes.GameOver)
                {
                    SetDestroying();
                    break;
                }

                Ship.Damage(AtackPoints);
            }
        }
    }

    /// <summary>
    /// Returns true in every path, whether or not the hit kills; a surviving hit plays the impact
    /// sound and spawns DeathEffect two units up as hit feedback.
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
            // The children are spawned and counted before the spider itself is destroyed.
            CreateChilds();
            ThisDestroy();
            thisCollider.enabled = false;
            return true;
        }

        Singleton<AudioManager>.Instance.PlaySound(AudioKey.InsectImpact, thisTransform.position.z);
        Instantiate(DeathEffect, new Vector3(thisTransform.position.x, thisTransform.position.y + 2, thisTransform.position.z), thisTransform.rotation);

        return true;
    }

    private void OnSpawned()
    {
        // Paired with the removal in OnDespawned so a reused pooled spider never holds duplicate
        // handlers.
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
            // Stopped by name because Atack was started with a string; SetDestroying then sends
            // the spider away.
            StopCoroutine("Atack");
            SetDestroying();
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

    private void SetDestroying()
    {
        atack = false;
        // SecondTarget serves as the exit point; the spider walks toward it and is removed five
        // seconds later instead of being despawned.
        target = SecondTarget;
        Destroy(thisGameObject, 5);
        if (!thisAnimation.IsPlaying("Walk"))
        {
            thisAnimation.Play("Walk");
        }
    }

    /// <summary>
    /// Spawns three minis at one point, each with its own first waypoint and the same ship;
    /// ExitTarget is this spider's FirstTarget, so on detonation they head there. Init runs last
    /// because it copies FirstTarget into the mini's target.
    /// </summary>
    private void CreateChilds()
    {
        var miniObj1 = PoolManager.Pools[ConstValues.InsectsPool].Spawn(SpiderMini, MiniCreationPoint.position, MiniCreationPoint.rotation);
        var component = miniObj1.GetComponent<SpiderMiniScript>();
        component.FirstTarget = MiniTarget1;
        component.FinalTarget = FinalTarget;
        component.ExitTarget = FirstTarget;
        component.Ship = Ship;
        component.Init();

        var miniObj2 = PoolManager.Pools[ConstValues.InsectsPool].Spawn(SpiderMini, MiniCreationPoint.position, MiniCreationPoint.rotation);
        component = miniObj2.GetComponent<SpiderMiniScript>();
        component.FirstTarget = MiniTarget2;
        component.FinalTarget = FinalTarget;
        component.ExitTarget = FirstTarget;
        component.Ship = Ship;
        component.Init();

        var miniObj3 = PoolManager.Pools[ConstValues.InsectsPool].Spawn(SpiderMini, MiniCreationPoint.position, MiniCreationPoint.rotation);
        component = miniObj3.GetComponent<SpiderMiniScript>();
        component.FirstTarget = MiniTarget3;
        component.FinalTarget = FinalTarget;
        component.ExitTarget = FirstTarget;
        component.Ship = Ship;
        component.Init();

        // Keeps the scene's enemy count in step with the three children, each of which calls
        // RemoveEnemy when it dies.
        Singleton<SceneState>.Instance.AddEnemies(3);
    }
}
