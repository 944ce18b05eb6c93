/*
 * Applies hits to the ship. A hit is reduced by the shield upgrade and taken off the scene's
 * shield. It then either starts a brief shake that Update plays out and undoes, or, if it left the
 * scene Detonating, starts a one-second countdown after which Update spawns four explosions, plays
 * a sound and destroys the object.
 */
using UnityEngine;

namespace Assets.Scripts.Cannon
{
	public class RecibeDamage : MonoBehaviour 
	{
		private const float ShakeDecay = 0.15f;
		private const float InitialShakeIntensity = 0.04f;
		private const float entringDestroyTime = 1;

		public GameObject Camera;
	
		public GameObject ShieldEffect;	
	
		public Transform ShipExplosionPosition1;
		public Transform ShipExplosionPosition2;
		public Transform ShipExplosionPosition3;
		public Transform ShipExplosionPosition4;
				
		public GameObject ShipExplosionEffect;
			
		private Vector3 _originPosition;
		private Quaternion _originRotation;		
		private float _shakeIntensity;		
			
		private Transform thisTransform;
		
		private bool _entringDestroy;
		private float currentEntringDestroyTime;
		
		// Use this for initialization
		void Start () 
		{
			thisTransform = transform;
		}
	
		// Update is called once per frame
		void Update () 
		{		
			if(_shakeIntensity > 0)
			{
				// Jitter is around the pose captured when the shake began. Starting at 0.04 and
				// falling by 0.15 per second, the shake lasts about 0.27 s, then the pose is put back.
				thisTransform.position = _originPosition + Random.insideUnitSphere * _shakeIntensity;
				// Each quaternion component is offset by up to ±0.2 times the intensity, so by up
				// to ±0.008 on the first frame, shrinking as the intensity decays.
				thisTransform.rotation = new Quaternion(_originRotation.x + Random.Range (-_shakeIntensity, _shakeIntensity) * .2f,
									  _originRotation.y + Random.Range (-_shakeIntensity, _shakeIntensity) * .2f,
										_originRotation.z + Random.Range (-_shakeIntensity, _shakeIntensity) * .2f,
										_originRotation.w + Random.Range (-_shakeIntensity, _shakeIntensity) * .2f);
				
				_shakeIntensity -= ShakeDecay * Time.deltaTime;
				if(_shakeIntensity <= 0)
				{
					thisTransform.position = _originPosition;
					thisTransform.rotation = _originRotation;
				}
			}
			
			if(!_entringDestroy)
			{
				return;
			}			
			
			// Counts up from the moment Damage set the flag. Once it passes 1 s, the explosions
			// are spawned and the object destroyed. A destroyed object gets no later Update, so
			// this happens once.
			currentEntringDestroyTime += Time.deltaTime;
			
			if(currentEntringDestroyTime > entringDestroyTime)
			{
				Instantiate(ShipExplosionEffect, ShipExplosionPosition1.position, ShipExplosionPosition1.rotation);
				Instantiate(ShipExplosionEffect, ShipExplosionPosition2.position, ShipExplosionPosition2.rotation);
				Instantiate(ShipExplosionEffect, ShipExplosionPosition3.position, ShipExplosionPosition3.rotation);
				Instantiate(ShipExplosionEffect, ShipExplosionPosition4.position, ShipExplosionPosition4.rotation);
				
				Singleton<AudioManager>.Instance.PlaySound(AudioKey.ShipExplosion, 1);
				
				Destroy(gameObject);
			}
		}
		
		public void Damage(float points)
		{
			// Once detonation has begun, further hits change nothing, so the countdown is never
			// restarted.
			if(Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating)
			{
				return;
			}
			
			points = GetDamagePoints(points);
			
			Singleton<SceneState>.Instance.DecreaseShield(points);			
			
			// The state is read again because DecreaseShield may have just switched it to
			// Detonating. Resetting the timer here gives the full one-second delay.
			if(Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating)
			{				
				_entringDestroy = true;
				currentEntringDestroyTime = 0;
			}
			else
			{
				// A hit during a shake keeps the pose from before it, not a jittered one.
				if(_shakeIntensity <= 0)
				{
					_originPosition = thisTransform.position;
					_originRotation = thisTransform.rotation;
				}
				_shakeIntensity = InitialShakeIntensity;
			}
		}
		
		/// <summary>
		/// Each shield level removes another 15% of the damage, e.g. 20 points at level 3 become 20
		/// × 0.55 = 11. Any level outside 1 to 5 leaves damage unchanged.
		/// </summary>
		private float GetDamagePoints(float points)
		{
			switch(Singleton<Improvements>.Instance.ShieldLevel)
			{
			case 1: return points * 0.85f;
			case 2: return points * 0.70f;
			case 3: return points * 0.55f;
			case 4: return points * 0.40f;
			case 5: return points * 0.25f;
			default : return points;
			}
		}
	}
}
