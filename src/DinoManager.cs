/*
 * Sets up the enemies of a volcano level. SetEnemiesNumber turns GameState's VolcanoLevel into
 * raptor and Avestruz counts, then the two Create methods instantiate that many prefabs and
 * register them with SceneState. CreateRaptors runs first because it calls InitializeEnemies,
 * while CreateAvestruces and the spawner call AddEnemies after it. Above level 3 a coroutine also
 * spawns pooled Pterodactilo objects one at a time once the scene is Ready.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class DinoManager : MonoBehaviour
{
	// Inspector vars
	public Transform PterodactiloCreationPoint;
	public GameObject Raptor;
	public GameObject Avestruz;
	public Transform Pterodactilo;

	// Private vars
	private int maxPterodactilos = 0;
	private int raptorNumber;
	private int avestruzNumber;
	private float pterodactiloSpawnTime = 10.0f;

	#region Start

	// Use this for initialization
	void Start()
	{
		SetEnemiesNumber();
		CreateRaptors();
		CreateAvestruces();
		if (Singleton<GameState>.Instance.VolcanoLevel > 3)
		{
			StartCoroutine(PterodactiloSpawner());
		}
	}

	void CreateRaptors()
	{
		Singleton<SceneState>.Instance.InitializeEnemies(raptorNumber);
		for (int i = 0; i < raptorNumber; i++)
		{
			Instantiate(Raptor);
		}
	}

	void CreateAvestruces()
	{
		Singleton<SceneState>.Instance.AddEnemies(avestruzNumber);
		for (int i = 0; i < avestruzNumber; i++)
		{
			Instantiate(Avestruz);
		}
	}

	#endregion

	#region Pterodactilo

	IEnumerator PterodactiloSpawner()
	{
		// VolcanoLevel is an integer here, so the division truncates. Level 4 gives 10 - 1 = 9
		// seconds between spawns and a quota of 4, and level 9 gives 7 seconds and 9 spawns.
		pterodactiloSpawnTime -= Singleton<GameState>.Instance.VolcanoLevel / 3;
		maxPterodactilos += Singleton<GameState>.Instance.VolcanoLevel;
		// Nothing spawns until the scene first reaches Ready, polled every half second.
		while (Singleton<SceneState>.Instance.CurrentState != StateScenes.Ready)
		{
			yield return new WaitForSeconds(0.5f);
		}

		while (Singleton<SceneState>.Instance.CurrentState != StateScenes.Detonating && maxPterodactilos > 0)
		{
			// Pause is checked before and after the interval, so a spawn is not started while the
			// scene is paused at that moment.
			while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
			{
				yield return new WaitForSeconds(0.5f);
			}
			yield return new WaitForSeconds(pterodactiloSpawnTime);
			while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
			{
				yield return new WaitForSeconds(0.5f);
			}
			PoolManager.Pools[ConstValues.PterodactiloPool].Spawn(Pterodactilo, PterodactiloCreationPoint.position, PterodactiloCreationPoint.rotation);
			maxPterodactilos--;
			// Each Pterodactilo raises the scene's enemy count by one, on top of the counts
			// registered at Start.
			Singleton<SceneState>.Instance.AddEnemies(1);
		}
	}

	#endregion

	/// <summary>
	/// Levels 0 to 14 have fixed counts, and any other value falls to the default of seven of each.
	/// </summary>
	void SetEnemiesNumber()
	{
		switch (Singleton<GameState>.Instance.VolcanoLevel)
		{
			case 0:
				raptorNumber = 1;
				avestruzNumber = 1;
				break;
			case 1:
				raptorNumber = 3;
				avestruzNumber = 0;
				break;
			case 2:
				raptorNumber = 0;
				avestruzNumber = 3;
				break;
			case 3:
				raptorNumber = 3;
				avestruzNumber = 1;
				break;
			case 4:
				raptorNumber = 2;
				avestruzNumber = 3;
				break;
			case 5:
				raptorNumber = 3;
				avestruzNumber = 3;
				break;
			case 6:
				raptorNumber = 4;
				avestruzNumber = 3;
				break;
			case 7:
				raptorNumber = 3;
				avestruzNumber = 4;
				break;
			case 8:
				raptorNumber = 4;
				avestruzNumber = 4;
				break;
			case 9:
				raptorNumber = 5;
				avestruzNumber = 4;
				break;
			case 10:
				raptorNumber = 4;
				avestruzNumber = 5;
				break;
			case 11:
				raptorNumber = 5;
				avestruzNumber = 5;
				break;
			case 12:
				raptorNumber = 6;
				avestruzNumber = 5;
				break;
			case 13:
				raptorNumber = 5;
				avestruzNumber = 6;
				break;
			case 14:
				raptorNumber = 6;
				avestruzNumber = 6;
				break;
			default:
				raptorNumber = 7;
				avestruzNumber = 7;
				break;
		}
	}
}
