// Stand-in for the PoolManager plug-in, which is not here: a small working replacement written
// from its callers. A SpawnPool in the scene registers under its poolName; Spawn reuses a
// despawned instance of the prefab or makes a new one, and sends it OnSpawned; Despawn sends
// OnDespawned and deactivates it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        private readonly List<Transform> spawned = new List<Transform>();
        private readonly List<Transform> despawned = new List<Transform>();
        private readonly Dictionary<Transform, Transform> prefabs = new Dictionary<Transform, Transform>();

        private void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        private void OnDestroy()
        {
            SpawnPool pool;
            if (PoolManager.Pools.TryGetValue(poolName, out pool) && pool == this) PoolManager.Pools.Remove(poolName);
        }

        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            var instance = despawned.FirstOrDefault(t => t && prefabs[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
                instance.position = position;
                instance.rotation = rotation;
                instance.gameObject.SetActive(true);
            }
            else
            {
                instance = (Transform)Instantiate(prefab, position, rotation);
                instance.name = prefab.name + (prefabs.Count + 1).ToString("000");
                instance.parent = transform;
                prefabs[instance] = prefab;
            }
            spawned.Add(instance);
            instance.gameObject.SendMessage("OnSpawned");
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance))
            {
                Debug.LogWarning(instance.name + " is not spawned by pool " + poolName);
                return;
            }
            instance.gameObject.SendMessage("OnDespawned");
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }
    }
}
