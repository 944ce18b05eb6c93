/*
 * Spawns the asteroid wave for the current asteroids level. Awake works out the spawn interval and
 * total count from the level and registers that count with SceneState. The spawner coroutine
 * starts when the scene goes from Preparing to Ready and stops on Detonating. Each spawn picks a
 * prefab by level-weighted chance and places it at a random offset of up to 40 units in x and y
 * from this object. It then waits out any pause and the interval before the next spawn.
 */
using PathologicalGames;
using UnityEngine;

public class AsteroidManager : MonoBehaviour {

    private const int     InitialMaxAsteroids = 25;
    private const float   InitialCreationVelocity = 4f;
    private const float   LevelCreationSpeedReduction = 0.15f;
    private const int     LevelMaxAsteroidsIncrement = 5;
    private const float   DeviationRangeX = 40f;
    private const float   DeviationRangeY = 40f;

    public Transform      StandardAsteroid;
    public Transform      FastAsteroid;
    public Transform      BigAsteroid;
    public Transform      GreatAsteroid;
    private float         _creationVelocity;
    private Transform     thisTransform;
    private int           _maxAsteroids;
    private int           _asteroidsShows;
    private int           _sceneLevel;

    private void Awake() {
        _sceneLevel = Singleton<GameState>.Instance.AsteroidsLevel;
        // Level 1 waits 4 s between spawns and spawns 25 asteroids. Each later level takes 0.15 s
        // off the wait and adds 5 asteroids. Example: level 5 gives 4 - 4*0.15 = 3.4 s and 25 +
        // 4*5 = 45 asteroids.
        _creationVelocity = InitialCreationVelocity - ((_sceneLevel - 1) * LevelCreationSpeedReduction);
        _maxAsteroids = InitialMaxAsteroids + ((_sceneLevel - 1) * LevelMaxAsteroidsIncrement);
        // The total is registered before the first spawn, so SceneState knows the whole wave size
        // from the start.
        Singleton<SceneState>.Instance.InitializeEnemies(_maxAsteroids);
    }

    private void Start() {
        thisTransform = transform;
        Messenger.AddListener<SceneStateChangedEventArgs>(ConstValues.SceneStatusChanged, SceneStateChanged);
    }

    private void SceneStateChanged(SceneStateChangedEventArgs e) {
        // Only the Preparing-to-Ready change starts the spawner, so returning to Ready after a
        // pause does not start a second one.
        if (e.NewState == StateScenes.Ready && e.OldState == StateScenes.Preparing) {
            StartCoroutine("AsteroidsSpawner");
		} else if (e.NewState == StateScenes.Detonating) {
            StopCoroutine("AsteroidsSpawner");
		}
	}

    private System.Collections.IEnumerator AsteroidsSpawner() {
	    while (true) {
		    while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
				yield return new WaitForSeconds(0.1f);

		    var asteroid = GetNextAsteroid();
		    // The float Random.Range picks x and y offsets in [-40, 40]; z stays at this object's
		    // z.
		    PoolManager.Pools[ConstValues.AsteroidsPool].Spawn(asteroid, new Vector3(thisTransform.position.x + Random.Range(-DeviationRangeX, DeviationRangeX), thisTransform.position.y + Random.Range(-DeviationRangeY, DeviationRangeY), thisTransform.position.z), thisTransform.rotation);
		    _asteroidsShows++;
            // The loop breaks right after the last spawn, so there is no final wait.
            if (_asteroidsShows >= _maxAsteroids)
			    break;

            while (Singleton<SceneState>.Instance.CurrentState == StateScenes.Pause)
                yield return new WaitForSeconds(0.1f);

			yield return new WaitForSeconds(_creationVelocity);
        }
	}

    private Transform GetNextAsteroid() {
        Transform asteroid; 
        // Levels above 5 use the level-six mix. A level of 0 or below also falls to the default.
        switch (_sceneLevel) {
            case 1:
				asteroid = StandardAsteroid;
                break;
            case 2:
				asteroid = GetTwoLevelAsteroid();
                break;
            case 3:
				asteroid = GetThirdLevelAsteroid();
                break;
            case 4:
				asteroid = GetFourLevelAsteroid();
                break;
            case 5:
                asteroid = GetFiveLevelAsteroid();
                break;
            default:
                asteroid = GetSixLevelAsteroid();
                break;
        }
        return asteroid;
	}

    private Transform GetTwoLevelAsteroid() {
        // The integer Random.Range gives 0 to 99, so rnd < 70 means a 70% chance of a standard
        // asteroid and 30% fast.
        var rnd = Random.Range(0, 100);
        if (rnd < 70) {
            return StandardAsteroid;
		}

        return FastAsteroid;
	}

    private Transform GetThirdLevelAsteroid() {
        var rnd = Random.Range(0, 100);
        if (rnd < 70) {
            return StandardAsteroid;
		}

        return BigAsteroid;
	}

    private Transform GetFourLevelAsteroid() {
        var rnd = Random.Range(0, 100);
        if (rnd < 70) {
            return FastAsteroid;
		}

        return BigAsteroid;
	}

    private Transform GetFiveLevelAsteroid() {
        var rnd = Random.Range(0, 100);
        // 40% standard, 40% fast, 20% big.
        if (rnd < 40) {
            return StandardAsteroid;
        } else if (rnd < 80) {
		    return FastAsteroid;
        } 

        return BigAsteroid;
	}

    private Transform GetSixLevelAsteroid() {
        // 30% standard, 35% fast, 20% big, 15% great.
        var rnd = Random.Range(0, 100);
        if (rnd < 30) {
            return StandardAsteroid;
		}

        if (rnd < 65) {
            return FastAsteroid;
		}

        if (rnd < 85) {
            return BigAsteroid;
		}

        return GreatAsteroid;
	}

}
