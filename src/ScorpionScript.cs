/*
 * Controls a scorpion enemy that is reset in OnSpawned and unhooked in OnDespawned. Each frame it
 * turns toward the current target and walks forward on its parent's ground plane. Trigger points
 * advance it through the inherited targets array, and one whose name contains "Scorpion" makes it
 * stop and start a shooting loop. While spawned it listens for scene state changes: it pauses or
 * resumes the walk, and on Detonating it heads back to FirstTarget and is destroyed five seconds
 * later. The flags death and atack gate movement, triggers, the attack loop and shots.
 */
using UnityEngine;
using System.Collections;

public class ScorpionScript : InsectScript
{
    public Transform ShotPoint;
    public GameObject Shot;

    private MeshCollider thisCollider;

    // Update is called once per frame
    private void Update()
    {
        // Nothing moves while dead, without a target, or paused.
        if (death || !target || Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
            return;

        var playerTargetRotation = Quaternion.LookRotation(target.position - thisTransform.position);
        // Each frame turns 3 × deltaTime of the way toward the target, e.g. about 5% at 60 fps.
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, playerTargetRotation, Time.deltaTime * 3.0f);

        if (!atack)
        {
            thisTransform.Translate(Vector3.forward * (Time.deltaTime * speed));
            // Local y is pinned to 0 so the scorpion stays on the parent's ground plane.
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, 0, thisTransform.localPosition.z);
        }

        // Pitch from LookRotation, which appears when the target is at a different height, is
        // removed and only yaw and roll are kept.
        if (thisTransform.localRotation.eulerAngles.x != 0)
        {
            Vector3 localEuler = thisTransform.localRotation.eulerAngles;
            thisTransform.localRotation= Quaternion.Euler(0,localEuler.y,localEuler.z);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (atack || death)
            return;

        // The name check stops one trigger from advancing the target twice.
        if (other.tag == "TargetPoint" && other.name != lastTargetName)
        {
            lastTargetName = other.name;

            // The index stops at the last element: with three targets it stays at 2 and the last
            // target is kept.
            if (indexTarget < targets.Length - 1)
                indexTarget++;

            target = targets[indexTarget];

            if (other.name.Contains("Scorpion"))
            {
                atack = true;
                thisAnimation.Stop("Walk");
                // Started by name so SceneStateChanged can stop it with StopCoroutine("Atack").
                StartCoroutine("Atack");
            }

        }
    }

    private void OnSpawned()
    {
        // Paired with the removal in OnDespawned so a despawned scorpion gets no scene events.
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);

        ThisRenderer.enabled = true;
        DeathRenderer.enabled = false;

        death = false;
        atack = false;

        if (!thisCollider)
            thisCollider = GetComponent<MeshCollider>();

        thisCollider.enabled = true;

        if (thisAnimation)
            StartCoroutine(ResetAnimations());

    }

    private IEnumerator ResetAnimations()
    {
        // Plays Atack briefly, then Walk after 0.8 s, to restart the animation state.
        thisAnimation.Play("Atack");
        yield return new WaitForSeconds(0.8f);
        thisAnimation.Play("Walk");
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
            target = FirstTarget;
            // Destruction is scheduled five seconds ahead, whatever happens in between.
            Destroy(thisGameObject, 5);
            StopCoroutine("Atack");

            if (!thisAnimation.IsPlaying("Walk"))
                thisAnimation.Play("Walk");
        }
        else if (e.NewState == StateScenes.Pause && thisAnimation.IsPlaying("Walk"))
            thisAnimation.Stop("Walk");
        else if (e.NewState == StateScenes.Ready && !atack)
            thisAnimation.Play("Walk");
    }

    private IEnumerator Atack()
    {
            // Each cycle waits out any pause, waits one second, waits out pause again, then plays
            // Atack and queues a shot 0.4 s later, giving roughly one shot per second.
            while (atack && !death && Singleton<SceneState>.Instance.CurrentState != StateScenes.Detonating)
            {
                while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
                    yield return new WaitForSeconds(0.1f);
                       
                yield return new WaitForSeconds(1f);

                while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
                    yield return new WaitForSeconds(0.1f);

                if (!death)
                {
                    thisAnimation.Play("Atack");
                    StartCoroutine("FireShot");
                }
            }
    }

    private IEnumerator FireShot()
    {
        yield return new WaitForSeconds(0.4f);
        // Checked again because the scorpion can die during the 0.4 s delay.
        if (!death)
            Instantiate(Shot, ShotPoint.position, ShotPoint.rotation);
    }

    public override bool Damage(float points)
    {
        if (death)
            return true;

        // E.g. 10 points hit for 4 leaves 6 and plays the impact sound and effect; a further hit
        // of 6 reaches 0 and destroys it.
        defensePoints -= points;
        if (defensePoints <= 0)
        {
            ThisDestroy();
            thisCollider.enabled = false;
            return true;
        }
        else
        {
            // The scorpion's z coordinate is passed as PlaySound's second argument.
            Singleton<AudioManager>.Instance.PlaySound(AudioKey.InsectImpact, thisTransform.position.z);
            Instantiate(DeathEffect, new Vector3(thisTransform.position.x, thisTransform.position.y + 2, thisTransform.position.z), thisTransform.rotation);
        }

        return true;
    }
}
