/*
 * Loads the clips a scene needs into a keyed dictionary on wake, plays one-shot effects at a point
 * on the z axis, and drives one looping music source on this object. Common clips load for every
 * scene, plus one extra group chosen by the loaded scene name; unlisted scenes get only the common
 * set. Effects and music each follow their own on/off setting, and the music calls expect a key
 * loaded for the current scene.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : Singleton<AudioManager> {

	/// <summary>
	/// Filled once in Awake. Each scene group uses keys distinct from the common set and only one
	/// group runs, so no Add meets a duplicate key.
	/// </summary>
	private Dictionary<AudioKey, AudioClip> sounds;
	private AudioSource musicAudioSource;
	
	public bool MusicIsPaying
	{
		get
		{
			return musicAudioSource != null && musicAudioSource.isPlaying;
		}
	}
	
	private void Awake()
	{	
		Messenger.Cleanup();
		Resources.UnloadUnusedAssets();
		
		Singleton<Flurry>.Instance.Init();

		sounds = new Dictionary<AudioKey, AudioClip>();
		
		musicAudioSource = GetComponent<AudioSource>();
		
		LoadCommonSounds();	

		switch(Application.loadedLevelName)
		{
			case "MainMenu": LoadMainMenuSounds(); break;
			case "StarMap": LoadStarMapSounds(); break;
			case "Asteroids": LoadAsteroidsSounds(); break;
			case "Mine": LoadMineSounds(); break;
			case "Volcano": LoadVolcanoSounds(); break;
			case "Hangar": case "Ranking": case "Settings": case "About": LoadHangarSounds(); break;
		}		
	}	
	
	private void LoadCommonSounds()
	{
		sounds.Add(AudioKey.ShipExplosion, Resources.Load("Sounds/ShipExplosion") as AudioClip);
		sounds.Add(AudioKey.CannonShot, Resources.Load("Sounds/CannonShot") as AudioClip);
		sounds.Add(AudioKey.ButtonClick, Resources.Load("Sounds/ButtonClick") as AudioClip);
		sounds.Add(AudioKey.ShowPause, Resources.Load("Sounds/ShowPauseMenu") as AudioClip);
		sounds.Add(AudioKey.Coins, Resources.Load("Sounds/CoinSound") as AudioClip);
	}
	
	private void LoadMainMenuSounds()
	{
		sounds.Add(AudioKey.MainMenuMusic, Resources.Load("Sounds/MainMenuMusic") as AudioClip);
	}
	
	private void LoadStarMapSounds()
	{
		sounds.Add(AudioKey.StarMapMusic, Resources.Load("Sounds/StarMapMusic") as AudioClip);
	}
	
	private void LoadAsteroidsSounds()
	{
		sounds.Add(AudioKey.AsteroidExplosion, Resources.Load("Sounds/AsteroidExplosion") as AudioClip);
		sounds.Add(AudioKey.Win, Resources.Load("Sounds/WinSound") as AudioClip);
		
		// The integer Random.Range excludes its upper bound, so one of InGameMusic1 to
		// InGameMusic4 is picked per load.
		var ramdomSong = Random.Range(1, 5); 
		sounds.Add(AudioKey.InGameMusic, Resources.Load("Sounds/InGameMusic"+ ramdomSong) as AudioClip);
	}
	
	private void LoadMineSounds()
	{
		sounds.Add(AudioKey.TerrainInpact, Resources.Load("Sounds/TerrainImpact") as AudioClip);
		sounds.Add(AudioKey.Win, Resources.Load("Sounds/WinSound") as AudioClip);
		sounds.Add(AudioKey.InsectDeath, Resources.Load("Sounds/InsectDeath") as AudioClip);
		sounds.Add(AudioKey.InsectImpact, Resources.Load("Sounds/InsectImpact") as AudioClip);
		
		var ramdomSong = Random.Range(1, 5); 
		sounds.Add(AudioKey.InGameMusic, Resources.Load("Sounds/InGameMusic"+ ramdomSong) as AudioClip);
	}
	
	private void LoadVolcanoSounds()
	{
		sounds.Add(AudioKey.TerrainInpact, Resources.Load("Sounds/TerrainImpact") as AudioClip);
		sounds.Add(AudioKey.RaptorGrunido1, Resources.Load("Sounds/RaptorGrunido1") as AudioClip);
		sounds.Add(AudioKey.RaptorGrunido2, Resources.Load("Sounds/RaptorGrunido2") as AudioClip);
		sounds.Add(AudioKey.RaptorImpact, Resources.Load("Sounds/RaptorImpact") as AudioClip);
		sounds.Add(AudioKey.RaptorRun, Resources.Load("Sounds/RaptorRun") as AudioClip);
		
		var ramdomSong = Random.Range(1, 5); 
		sounds.Add(AudioKey.InGameMusic, Resources.Load("Sounds/InGameMusic"+ ramdomSong) as AudioClip);
	}
	
	private void LoadHangarSounds()
	{
		sounds.Add(AudioKey.HangarMusic, Resources.Load("Sounds/HangarMusic") as AudioClip);
	}
	
	/// <summary>
	/// Does nothing unless the sound-effects setting is exactly 1, and keys that were not loaded
	/// are ignored. The clip plays at z = zDistance × 0.1, so a cannon shot passed 30 plays at z 3.
	/// </summary>
	public void PlaySound(AudioKey key, float zDistance)
	{
		if(Singleton<Settings>.Instance.SoundEffects != 1)
		{
			return;
		}
		
		if(sounds.ContainsKey(key))
		{
			AudioSource.PlayClipAtPoint(sounds[key], new Vector3(0, 0, zDistance*0.1f));	
		}
	}
	
	public void PlayMusic(AudioKey key)
	{
		if(musicAudioSource.isPlaying)
		{
			musicAudioSource.Stop();
		}
		
		// The clip is assigned before the music setting is checked, so with music off a later
		// ReplayMusic can still start it once music is enabled. A key not loaded for this scene
		// makes this indexer throw.
		musicAudioSource.clip = sounds[key];
		
		if(Singleton<Settings>.Instance.Music != 1)
		{
			return;
		}
		
		if(!musicAudioSource.loop)
		{
			musicAudioSource.loop = true;
		}
		
		musicAudioSource.Play();
	}

	public void PauseMusic()
	{
		if(musicAudioSource.isPlaying)
		{
			musicAudioSource.Pause();
		}
	}
	
	public void ReplayMusic()
	{
		if(Singleton<Settings>.Instance.Music != 1)
		{
			return;
		}
		
		if(musicAudioSource != null && musicAudioSource.clip != null)
		{
			musicAudioSource.Play();
		}
	}

	public void StopMusic()
	{
		if(musicAudioSource.isPlaying)
		{
			musicAudioSource.Stop();
		}
	}
}
