/*
 * Moves a shot along its local z axis while the scene is Ready, and removes it past z 500 or once
 * the scene is Detonating. On an Enemy trigger it adds an impact, damages the enemy and may spawn
 * an effect. On Terrain, if a ground effect is set, it spawns that effect and plays a sound;
 * otherwise it flies on.
 */
using UnityEngine;
using Assets.Scripts;

public class ProjectileScript : MonoBehaviour
{	
	private const float DestructionDistance = 500;	
	
	public GameObject ImpactExplosion;
	public GameObject GroundImpactExplosion;	

	private Transform thisTransform;
	private GameObject thisGameObject;	
	private float _speed;
	private float damagePoints;
	
	void Start()
	{
		thisTransform = transform;
		thisGameObject = gameObject;	
		
		var improvements = Singleton<Improvements>.Instance;		
		// Speed grows linearly with the shot-speed level, e.g. a base of 100, a step of 20 and
		// level 2 give 140 units per second.
		_speed = improvements.InitialShotSpeed + improvements.ShotSpeedLevel * improvements.ShotSpeedImprovement;	
		
		SetDamage();	
	}
	
	private void SetDamage()
	{
		// Damage also follows the shot-speed level, rising about 15% per level: 1 at level 0,
		// 1.3225 (1.15 squared) at level 2, about 2 at level 5.
		switch (Singleton<Improvements>.Instance.ShotSpeedLevel)
		{
		case 1: damagePoints = 1.15f; break;
		case 2: damagePoints = 1.32250f; break;
		case 3: damagePoints = 1.5208f; break;
		case 4: damagePoints = 1.7510f; break;
		case 5: damagePoints = 2.0113f; break;
		default : damagePoints = 1f; break;
		}
	}
	
	void Update()
	{
		if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready) {
			thisTransform.Translate (0, 0, _speed*Time.deltaTime);
		}
				
		/// If it is out of place destroy him
		if ((thisTransform.position.z > DestructionDistance) || Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating) {
			Destroy (thisGameObject);				
		} 
	}

	void OnTriggerEnter (Collider collision)
	{
		var collisionObject = collision.gameObject;
		
		if(collisionObject.tag == "Enemy")
		{			
			Singleton<SceneState>.Instance.AddImpact(damagePoints);
			
			var enemy = collisionObject.GetComponent<Enemy>();
			
			if(Application.loadedLevelName == "Volcano")
			{
				var explosion = enemy.CustomDamage(damagePoints);
				
				if(explosion != null)
				{
					Instantiate(explosion, thisTransform.position, thisTransform.rotation);
				}
			}
			else
			{
				// Only a false return spawns the impact effect, placed 5 units lower on world z
				// than the shot.
				if(enemy.Damage(damagePoints) == false)
				{
					Instantiate(ImpactExplosion, new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z-5), thisTransform.rotation);
				}
			}
			
			Destroy(thisGameObject);
		}
		else if(collisionObject.tag == "Terrain" && GroundImpactExplosion)
		{
			Instantiate(GroundImpactExplosion, new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z-5), thisTransform.rotation);		
			Destroy(thisGameObject);

			// Destroy takes effect at the end of the frame, so the transform is still readable for
			// the sound position.
			Singleton<AudioManager>.Instance.PlaySound(AudioKey.TerrainInpact, thisTransform.position.z);
		}      
    }
}
