/*
 * Runs the insect wave of a mine level. Start derives the spawn interval and the total insect
 * count from MineLevel and registers that total with SceneState. Spawning begins only when the
 * SceneStateChanged listener sees the scene move from Preparing to Ready, and stops on Detonating.
 * In each cycle GetNextInsect rolls a type from the level's odds, the prefab is taken from the
 * insects pool, and a path method hands the new InsectScript its waypoints and the ship's
 * RecibeDamage, then calls Init. The loop ends once the registered total has been spawned.
 */
using System.Collections.Generic;
using System.Collections;
using Assets.Scripts.Cannon;
using UnityEngine;
using PathologicalGames;

public class InsectManager : MonoBehaviour
{
	// Inspector vars
	public Transform Ant;
	public Transform Scorpion;
	public Transform Spider;
	public Transform Wasp;

	public Transform InsectCreationPoint;
	public Transform ExitTarget1;
	public Transform ExitTarget2;
	public Transform FirstTarget1;
	public Transform FirstTarget2;
	public Transform WaspFirstTarget1;
	public Transform WaspFirstTarget2;
	public Transform SecondTarget1;
	public Transform SecondTarget2;
	public Transform WaspSecondTarget1;
	public Transform WapsSecondTarget2;
	public Transform FinalTarget;

	// Private vars
	private RecibeDamage damageScript;

	private enum InsectType
	{
		Ant,
		Scorpion,
		Spider,
		Wasp
	}

	public List<Transform> PossibleAntTarget;
	public List<Transform> PossibleScorpionTarget;
	public List<Transform> PossibleWaspTarget;

	private const int InitialMaxInsects = 25;
	private const float InitialCreationVelocity = 3f;
	private const float LevelCreationSpeedReduction = 0.09f;
	private const int LevelMaxInsectsIncrement = 5;

	private int insectsShows;
	private float _creationVelocity;
	private int _maxInsects;
	private int _sceneLevel;

	// Use this for initialization
	void Start()
	{
		_sceneLevel = Singleton<GameState>.Instance.MineLevel;
		// Level 1 gives a 3 second interval and 25 insects, and level 5 gives 3 - 4 * 0.09 = 2.64
		// seconds and 25 + 4 * 5 = 45 insects.
		_creationVelocity = InitialCreationVelocity - ((_sceneLevel - 1) * LevelCreationSpeedReduction);
		_maxInsects = InitialMaxInsects + ((_sceneLevel - 1) * LevelMaxInsectsIncrement);
		// The whole wave is registered up front, so SceneState counts insects that have not
		// spawned yet.
		Singleton<SceneState>.Instance.InitializeEnemies(_maxInsects);
		// FinalTarget must carry a RecibeDamage, and this one component is given to every insect
		// as its Ship.
		damageScript = FinalTarget.GetComponent<RecibeDamage>();

		Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
	}

	void SceneStateChanged(SceneStateChangedEventArgs e)
	{
		if (e.NewState == StateScenes.Ready && e.OldState == StateScenes.Preparing)
		{
			// The coroutine is started and stopped by its name, because StopCoroutine with a
			// string only stops coroutines that were started with that same string.
			StartCoroutine("InsectsSpawner");
		}
		else if (e.NewState == StateScenes.Detonating)
		{
			this.StopCoroutine("InsectsSpawner");
		}
	}

	/// <summary>
	/// Each cycle spawns first and waits afterwards, so the first insect appears as soon as the
	/// scene turns Ready. Pause is polled every 0.1 seconds before the spawn and before the
	/// interval.
	/// </summary>
	private IEnumerator InsectsSpawner()
	{
		while (true)
		{
			while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
			{
				yield return new WaitForSeconds(0.1f);
			}

			var response = GetNextInsect();
			// GetNextInsect packs the prefab and its type into an object array, and these casts
			// read them back in that order.
			Transform insect = (Transform)response[0];
			InsectType insectType = (InsectType)response[1];
			Transform current = PoolManager.Pools[ConstValues.InsectsPool].Spawn(insect, InsectCreationPoint.position, InsectCreationPoint.rotation);
			InsectScript script = current.GetComponent<InsectScript>();

			// Ants and spiders share one path setup that includes exit targets. Scorpions and
			// wasps each get their own setup without them.
			switch (insectType)
			{
				case InsectType.Ant:
				case InsectType.Spider:
					SetAntSpiderPath(script);
					break;
				case InsectType.Scorpion:
					SetScorpionPath(script);
					break;
				case InsectType.Wasp:
					SetWaspPath(script);
					break;
				default: break;
			}

			insectsShows++;
			// Counting after the spawn lets exactly _maxInsects insects out, and the loop then
			// ends without a trailing wait.
			if (insectsShows >= _maxInsects)
			{
				break;
			}

			while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
			{
				yield return new WaitForSeconds(0.1f);
			}

			yield return new WaitForSeconds(_creationVelocity);
		}
	}

	#region Next Insect

	/// <summary>
	/// Levels 1 to 9 have their own odds, and level 1 spawns only ants. Any other value, including
	/// 0 or anything above 9, uses GetDixLevelInsect.
	/// </summary>
	private object[] GetNextInsect()
	{
		Transform tType;
		InsectType iType;
		switch (_sceneLevel)
		{
			case 1:
				tType = Ant;
				iType = InsectType.Ant;
				break;
			case 2:
				tType = GetTwoLevelInsect(out iType);
				break;
			case 3:
				tType = GetThreeLevelInsect(out iType);
				break;
			case 4:
				tType = GetFourLevelInsect(out iType);
				break;
			case 5:
				tType = GetFiveLevelInsect(out iType);
				break;
			case 6:
				tType = GetSixLevelInsect(out iType);
				break;
			case 7:
				tType = GetSevenLevelInsect(out iType);
				break;
			case 8:
				tType = GetEightLevelInsect(out iType);
				break;
			case 9:
				tType = GetNineLevelInsect(out iType);
				break;
			default:
				tType = GetDixLevelInsect(out iType);
				break;
		}

		return new object[] { tType, iType };
	}

	#region Insect levels

	/// <summary>
	/// Random.Range with ints excludes its upper bound, so randVal is 0 to 9 and the seven values
	/// below 7 give the 70% share.
	/// </summary>
	private Transform GetTwoLevelInsect(out InsectType type)
	{
		// Hormiga 70% - Escorpion 30%
		int randVal = Random.Range(0, 10);
		if (randVal < 7)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else
		{
			type = InsectType.Scorpion;
			return Scorpion;
		}
	}

	private Transform GetThreeLevelInsect(out InsectType type)
	{
		// Hormiga 70% - Avispa 30%
		int randVal = Random.Range(0, 10);
		if (randVal < 7)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else
		{
			type = InsectType.Wasp;
			return Wasp;
		}
	}

	private Transform GetFourLevelInsect(out InsectType type)
	{
		// Hormiga 70% - Araña 30%
		int randVal = Random.Range(0, 100);
		if (randVal < 70)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else
		{
			type = InsectType.Spider;
			return Spider;
		}
	}

	/// <summary>
	/// randVal runs from 0 to 99 and each threshold is cumulative: below 40 gives an ant, 40 to 79
	/// a scorpion, and 80 to 99 a wasp.
	/// </summary>
	private Transform GetFiveLevelInsect(out InsectType type)
	{
		// Hormiga 40% - Escorpión 40% - Avispa 20%
		int randVal = Random.Range(0, 100);
		if (randVal < 40)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else if (randVal < 80)
		{
			type = InsectType.Scorpion;
			return Scorpion;
		}
		else
		{
			type = InsectType.Wasp;
			return Wasp;
		}
	}

	private Transform GetSixLevelInsect(out InsectType type)
	{
		// Hormiga 40% - Escorpión 40% - Araña 20%
		int randVal = Random.Range(0, 100);
		
		if (randVal < 40)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else if(randVal < 80)
		{
			type = InsectType.Scorpion;
			return Scorpion;
		}
		else
		{
			type = InsectType.Spider;
			return Spider;
		}

	}

	private Transform GetSevenLevelInsect(out InsectType type)
	{
		// Hormiga 40% - Escorpión 20% - Avispa 25% - Araña 15%
		int randVal = Random.Range(0, 100);
		if (randVal < 40)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else if (randVal < 60)
		{
			type = InsectType.Scorpion;
			return Scorpion;
		}
		else if (randVal < 85)
		{
			type = InsectType.Wasp;
			return Wasp;
		}
		else
		{
			type = InsectType.Spider;
			return Spider;
		}
	}

	private Transform GetEightLevelInsect(out InsectType type)
	{
		// Hormiga 30% - Escorpión 30% - Avispa 25% - Araña 15%
		int randVal = Random.Range(0, 100);
		if (randVal < 30)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else if (randVal < 60)
		{
			type = InsectType.Scorpion;
			return Scorpion;
		}
		else if (randVal < 85)
		{
			type = InsectType.Wasp;
			return Wasp;
		}
		else
		{
			type = InsectType.Spider;
			return Spider;
		}
	}

	private Transform GetNineLevelInsect(out InsectType type)
	{
		// Hormiga 30% - Escorpión 20% - Avispa 25% - Araña 25%
		int randVal = Random.Range(0, 100);
		if (randVal < 30)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else if (randVal < 50)
		{
			type = InsectType.Scorpion;
			return Scorpion;
		}
		else if (randVal < 75)
		{
			type = InsectType.Wasp;
			return Wasp;
		}
		else
		{
			type = InsectType.Spider;
			return Spider;
		}
	}

	private Transform GetDixLevelInsect(out InsectType type)
	{
		// Hormiga 20% - Escorpión 25% - Avispa 20% - Araña 35%
		int randVal = Random.Range(0, 100);
		if (randVal < 20)
		{
			type = InsectType.Ant;
			return Ant;
		}
		else if (randVal < 45)
		{
			type = InsectType.Scorpion;
			return Scorpion;
		}
		else if (randVal < 65)
		{
			type = InsectType.Wasp;
			return Wasp;
		}
		else
		{
			type = InsectType.Spider;
			return Spider;
		}
	}

	#endregion

	#endregion

	#region Set Paths

	/// <summary>
	/// The route side is chosen with even odds, and the first and second targets always come from
	/// the same side. Init has to run after every field is set, because it copies them into the
	/// insect's target array.
	/// </summary>
	private void SetAntSpiderPath(InsectScript script)
	{
		script.FinalTarget = FinalTarget;
		script.ExitTarget1 = ExitTarget1;
		script.ExitTarget2 = ExitTarget2;
		script.PossibleTarget = PossibleAntTarget;
		script.Ship = damageScript;

		int randVal = Random.Range(0, 100);
		if (randVal < 50)
		{
			script.FirstTarget = FirstTarget1;
			script.SecondTarget = SecondTarget1;
		}
		else
		{
			script.FirstTarget = FirstTarget2;
			script.SecondTarget = SecondTarget2;
		}

		script.Init();
	}

	/// <summary>
	/// Scorpions use the same ground route pairs as ants, but with their own candidate list and no
	/// exit targets.
	/// </summary>
	private void SetScorpionPath(InsectScript script)
	{
		script.FinalTarget = FinalTarget;
		script.PossibleTarget = PossibleScorpionTarget;
		script.Ship = damageScript;

		int randVal = Random.Range(0, 100);
		if (randVal < 50)
		{
			script.FirstTarget = FirstTarget1;
			script.SecondTarget = SecondTarget1;
		}
		else
		{
			script.FirstTarget = FirstTarget2;
			script.SecondTarget = SecondTarget2;
		}

		script.Init();
	}

	/// <summary>
	/// Wasps choose between their own two route pairs instead of the ground ones.
	/// </summary>
	private void SetWaspPath(InsectScript script)
	{
		script.FinalTarget = FinalTarget;
		script.PossibleTarget = PossibleWaspTarget;
		script.Ship = damageScript;

		int randVal = Random.Range(0, 100);
		if (randVal < 50)
		{
			script.FirstTarget = WaspFirstTarget1;
			script.SecondTarget = WaspSecondTarget1;
		}
		else
		{
			script.FirstTarget = WaspFirstTarget2;
			script.SecondTarget = WapsSecondTarget2;
		}
		script.Init();
	}

	#endregion
}
