/*
 * Moves a pooled asteroid along world negative z and handles its three possible ends: leaving the
 * scene, hitting the ship, or being shot down. Each end calls RemoveEnemy and despawns to the
 * asteroids pool, which keeps SceneState's enemy count matched to the asteroids alive. A dividing
 * asteroid first spawns two SplitTransform pieces and adds two enemies. Damage adds up across hits
 * until it reaches DamagePoints. OnSpawned resets that total when the pool reuses the object.
 */
using PathologicalGames;
using UnityEngine;
using Assets.Scripts.Cannon;

public class AsteroidScript : Enemy {

    public GameObject   DestructionEffect;
    public GameObject   NumberEffect;
    public GameObject   DoubleNumberEffect;
    public bool         Divide;
	public GameObject	DivideEffect;

    public float        DamagePoints = 1f;
    public int          AttackPoints = 1;
    public int          DestructionMoney = 1;
    public float        Speed = 20;
    public float        RotationSpeed = 2;
    public Transform    SplitTransform;

    private float       _currentDamage;
    private int         _rotationdirection;
    private Transform   thisTransform;
    private bool        isGreatAsteroid;

    private float       divideRange = 10;

    private void Start() {
        // Integer division: levels 1-2 add 0, levels 3-5 add 1, level 6 adds 2. Start runs once
        // per object, so reuse from the pool does not add the bonus again.
        Speed += Singleton<GameState>.Instance.AsteroidsLevel / 3;
        thisTransform = transform;
        // Great asteroids lift their score number higher; this depends on the instance name
        // containing that prefab name.
        isGreatAsteroid = name.Contains("GreatAsteroidPrefab");
        // Velocidad de giro aleatoria entre positiva y negativa
        int rnd = Random.Range(0, 2);
        // The integer Random.Range(0, 2) returns 0 or 1, giving an even chance of each spin
        // direction.
        _rotationdirection = rnd == 0 ? 1 : -1;
    }

    private void Update() {
        if (Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready) {
            // Movimiento y rotación
            thisTransform.Translate(new Vector3(0, 0, -Speed) * Time.deltaTime, Space.World);
        	thisTransform.Rotate(new Vector3(1, 1, 1) * RotationSpeed * _rotationdirection * Time.deltaTime);
        }

        //No choca con la nave y están fuera de escena.
        if (thisTransform.position.z < 0 || Singleton<SceneState>.Instance.CurrentState == StateScenes.Detonating) {
            // On Detonating every asteroid still out removes itself the same frame, which brings
            // the enemy count down.
            Singleton<SceneState>.Instance.RemoveEnemy();
            PoolManager.Pools[ConstValues.AsteroidsPool].Despawn(thisTransform);
        }
    }

    private void OnTriggerEnter(Collider collision) {
        var obj = collision.gameObject;
        if (obj.tag == "Ship") {             
            // The ship takes AttackPoints through its RecibeDamage component. The explosion effect
            // is shown only while the scene is Ready.
            var recibeDamage = obj.transform.GetComponent<RecibeDamage>();
			recibeDamage.Damage(AttackPoints);
            Singleton<SceneState>.Instance.RemoveEnemy();
            if (DestructionEffect && Singleton<SceneState>.Instance.CurrentState == StateScenes.Ready) {
                Instantiate(DestructionEffect, thisTransform.position, thisTransform.rotation);
            }
            Singleton<AudioManager>.Instance.PlaySound(AudioKey.AsteroidExplosion, thisTransform.position.z / 2);
            PoolManager.Pools[ConstValues.AsteroidsPool].Despawn(thisTransform);
        }
	}

    public override bool Damage(float points) {
        // Example: with DamagePoints 3 and hits of 1, the first two hits return false and the
        // third reaches 3, destroys the asteroid and returns true.
        _currentDamage += points;
        if (_currentDamage < DamagePoints)
            return false;

        // A dividing asteroid skips the destruction effect and shows DivideEffect further down
        // instead.
        if (!Divide)
    	   Instantiate(DestructionEffect, thisTransform.position, thisTransform.rotation);

		if (NumberEffect) {
		    // DoubleNumberEffect is used when DoublePoints is active. The number rises 22 units
		    // above a great asteroid and 12 above others, and is destroyed after 2 s.
		    var number = (GameObject)Instantiate(Singleton<Improvements>.Instance.DoublePoints ? DoubleNumberEffect : NumberEffect, new Vector3(thisTransform.position.x, thisTransform.position.y + (isGreatAsteroid ? 22 : 12), thisTransform.position.z), thisTransform.rotation);
            Destroy(number, 2);
		}

        if (Divide && SplitTransform) {
            if (DivideEffect) {
                var div = Instantiate(DivideEffect, this.thisTransform.position, this.thisTransform.rotation);
                Destroy(div, 1);
            }

            // The first piece lands 5 to 10 units toward positive x and y, the second 5 to 10
            // units toward negative x and y, both at the parent's z.
            PoolManager.Pools[ConstValues.AsteroidsPool].Spawn(SplitTransform, 
                                                               new Vector3(Random.Range(thisTransform.position.x + divideRange / 2, thisTransform.position.x + divideRange), 
                                                                           Random.Range(thisTransform.position.y + divideRange / 2, thisTransform.position.y + divideRange), 
                                                                           thisTransform.position.z), 
                                                                           thisTransform.rotation);

            PoolManager.Pools[ConstValues.AsteroidsPool].Spawn(SplitTransform, 
                                                               new Vector3(Random.Range(thisTransform.position.x - divideRange / 2, thisTransform.position.x - divideRange), 
                                                                           Random.Range(thisTransform.position.y - divideRange / 2, thisTransform.position.y - divideRange), 
                                                                           thisTransform.position.z), 
                                                                           thisTransform.rotation);
            // Adding 2 here and removing 1 below leaves the enemy count one higher after a split.
            Singleton<SceneState>.Instance.AddEnemies(2);
        }
		
		PoolManager.Pools[ConstValues.AsteroidsPool].Despawn(thisTransform);
        // Money is doubled while DoublePoints is active.
        Singleton<SceneState>.Instance.AddMoney(Singleton<Improvements>.Instance.DoublePoints ? DestructionMoney * 2 : DestructionMoney);
        Singleton<SceneState>.Instance.RemoveEnemy();
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.AsteroidExplosion, thisTransform.position.z / 2);
		return true;
	}

    private void OnSpawned() {
        // Clears damage carried over from the object's previous life in the pool.
        _currentDamage = 0;
	}

}
