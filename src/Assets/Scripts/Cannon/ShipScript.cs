/*
 * Once Time.time (seconds since the game started) reaches ReadyTime, plays RotateDome once while
 * the scene is Preparing, then marks the scene ready on a later frame after the animation stops.
 */
using UnityEngine;

namespace Assets.Scripts.Cannon
{
	public class ShipScript : MonoBehaviour 
	{
		public float ReadyTime = 1;		
	
		private bool _hasRotateDomeShow;	
	
		// Update is called once per frame
		void Update () 
		{
			if(Time.time < ReadyTime)
			{
				return;
			}
			
			if(!_hasRotateDomeShow && Singleton<SceneState>.Instance.CurrentState == StateScenes.Preparing)
			{				
				animation.Play("RotateDome");
				_hasRotateDomeShow = true;
				return;
			}

			if(Singleton<SceneState>.Instance.CurrentState == StateScenes.Preparing && !animation.isPlaying)
			{
				Singleton<SceneState>.Instance.SetReady();
			}
		}
	}
}
