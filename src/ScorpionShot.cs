/*
 * Projectile fired by scorpions that moves forward at Speed units per second unless paused. On
 * entering a trigger tagged Ship it deals AtackPoints through the ship's RecibeDamage and destroys
 * itself. Damage destroys it at once.
 */
using UnityEngine;
using Assets.Scripts.Cannon;

public class ScorpionShot : MonoBehaviour
{
    private Transform thisTransform;
    public float Speed = 5;
    public int AtackPoints = 3;
    public int DefensePoints = 1;

    // Use this for initialization
    private void Start()
    {
        thisTransform = transform;

    }

    // Update is called once per frame
    private void Update()
    {
        if (Singleton<SceneState>.Instance.CurrentState != StateScenes.Pause)
            thisTransform.Translate(Vector3.forward * (Speed * Time.deltaTime));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Ship")
        {
            RecibeDamage ship = other.GetComponent<RecibeDamage>();
            // The tagged object must carry a RecibeDamage component.
            ship.Damage(AtackPoints);
            Destroy(gameObject);
        }
    }

    public bool Damage()
    {
        // A single hit of any size destroys the shot.
        Destroy(gameObject);

        return true;
    }
}
