/*
 * Fires the two cannons in turn when FireButton is pressed. A shot needs the scene to be Ready,
 * the reload time to have passed since the last shot, and no overheating. Each shot fires one
 * cannon, plays its matching animation and sound, and resets the reload timer.
 */
using UnityEngine;

namespace Assets.Scripts.Cannon
{
	public class ShotScript : MonoBehaviour
	{
		public Transform LeftCannon;
		public Transform RightCannon;
		
		private CannonScript _leftCannonScript;
		private CannonScript _rightCannonScript;	
	
		/// <summary>
		/// Starts at Left, so the first shot comes from the right cannon.
		/// </summary>
		private Cannon _lastCannonShot = Cannon.Left;
		private float _reloadTime;
		private float _lastShotTime;
		
		private enum Cannon
		{
			Left, Right
		}
		
		/// <summary>
		/// Subscribing here and unsubscribing in OnDisable keeps the static button event from
		/// calling into a disabled or destroyed component.
		/// </summary>
		void OnEnable()
		{
			EasyButton.On_ButtonPress += EasyButton_On_ButtonPress;
		}
		
		void OnDisable()
		{
			EasyButton.On_ButtonPress -= EasyButton_On_ButtonPress;
		}
	
		// Use this for initialization
		void Awake ()
		{
			if(LeftCannon == null)
			{
				throw new System.NullReferenceException("LeftCannon is null"); 
			}
			
			if(RightCannon == null)
			{
				throw new System.NullReferenceException("RightCannon is null"); 
			}
			
			_leftCannonScript = LeftCannon.GetComponent<CannonScript>();
			_rightCannonScript = RightCannon.GetComponent<CannonScript>();		
		}
		
		void Start()
		{
			// Each reload level shortens the base time by a fixed step, e.g. a base of 1 s, a step
			// of 0.1 s and level 3 give 0.7 s.
			_reloadTime = Singleton<Improvements>.Instance.InitialReloadTime - Singleton<Improvements>.Instance.ReloadTimeLevel * Singleton<Improvements>.Instance.ReloadTimeImprovement;
		}
		
		void Update()
		{
			_lastShotTime += Time.deltaTime;
		}
	
		void EasyButton_On_ButtonPress (string buttonName)
		{			
			if(Singleton<SceneState>.Instance.CurrentState != StateScenes.Ready || _lastShotTime < _reloadTime || buttonName != "FireButton" || Singleton<TemperatureState>.Instance.OverHeating)
			{
				return;
			}
			
			if(_lastCannonShot == Cannon.Left)
			{			
				_rightCannonScript.Fire();
				transform.parent.parent.parent.animation.Play("RightCannonShot");
				_lastCannonShot = Cannon.Right;
			}
			else if(_lastCannonShot == Cannon.Right)
			{
				_leftCannonScript.Fire();
				transform.parent.parent.parent.animation.Play("LeftCannonShot");
				_lastCannonShot = Cannon.Left;
			}
			
			Singleton<AudioManager>.Instance.PlaySound(AudioKey.CannonShot, 30);
			_lastShotTime = 0;
		}
	}
}
