// Stand-in for Path-o-logical PoolManager: SpawnPool and PrefabPool, which keep despawned instances inactive and hand them out again.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A pool of instances, one PrefabPool per prefab (by prefab name). Spawned instances are parented under this object unless
// dontReparent, activated and sent OnSpawned(SpawnPool); despawned ones are sent OnDespawned(), deactivated and kept for reuse.
public class SpawnPool : MonoBehaviour
{
    public string poolName = "";
    public bool dontReparent;

    public Dictionary<string, PrefabPool> prefabPools { get; } = new Dictionary<string, PrefabPool>();

    readonly List<(Transform instance, float at)> delayed = new List<(Transform, float)>();

    void Awake()
    {
        if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
        PoolManager.Pools.Add(this);
    }

    void OnDestroy() => PoolManager.Pools.Remove(this);

    void Update()
    {
        foreach (var d in delayed.Where(d => d.at <= Time.time).ToArray())
        {
            delayed.Remove(d);
            Despawn(d.instance);
        }
    }

    // Adds the prefab's pool (ignored when one for that prefab name exists) and preloads its preloadAmount inactive instances.
    public void CreatePrefabPool(PrefabPool prefabPool)
    {
        if (prefabPool == null || prefabPool.prefab == null) { Debug.LogError("SpawnPool " + poolName + ": a prefab pool needs a prefab."); return; }
        if (prefabPools.ContainsKey(prefabPool.prefab.name)) { Debug.LogWarning("SpawnPool " + poolName + ": a prefab pool for " + prefabPool.prefab.name + " already exists."); return; }
        prefabPool.spawnPool = this;
        prefabPools[prefabPool.prefab.name] = prefabPool;
        prefabPool.Preload();
    }

    public Transform Spawn(string prefabName)
    {
        if (prefabName != null && prefabPools.TryGetValue(prefabName, out var prefabPool)) return prefabPool.SpawnInstance(prefabPool.prefab.position, prefabPool.prefab.rotation);
        Debug.LogError("SpawnPool " + poolName + ": no prefab named '" + prefabName + "' in this pool.");
        return null;
    }

    public void Despawn(Transform instance)
    {
        if (instance == null) return;
        delayed.RemoveAll(d => d.instance == instance);
        foreach (var prefabPool in prefabPools.Values)
        {
            if (prefabPool.DespawnInstance(instance)) return;
            if (prefabPool.Holds(instance)) return;
        }
        Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " was despawned but is not part of this pool.");
    }

    public void Despawn(Transform instance, Transform parent)
    {
        Despawn(instance);
        if (instance != null) instance.SetParent(parent, true);
    }

    public void Despawn(Transform instance, float seconds)
    {
        if (instance == null) return;
        delayed.RemoveAll(d => d.instance == instance);
        delayed.Add((instance, Time.time + seconds));
    }
}

// The instances of one prefab: the spawned ones in use and the despawned ones waiting, inactive, for reuse.
public class PrefabPool
{
    public Transform prefab;
    public int preloadAmount;
    public SpawnPool spawnPool { get; internal set; }

    readonly List<Transform> spawnedList = new List<Transform>(), despawnedList = new List<Transform>();
    int made;

    public PrefabPool() { }
    public PrefabPool(Transform prefab) { this.prefab = prefab; }

    public GameObject prefabGO => prefab != null ? prefab.gameObject : null;
    public IReadOnlyList<Transform> spawned { get { Prune(); return spawnedList; } }
    public IReadOnlyList<Transform> despawned { get { Prune(); return despawnedList; } }
    public int totalCount { get { Prune(); return spawnedList.Count + despawnedList.Count; } }

    // Instances destroyed from outside the pool are forgotten.
    void Prune() { spawnedList.RemoveAll(t => t == null); despawnedList.RemoveAll(t => t == null); }

    bool Reparents => spawnPool != null && !spawnPool.dontReparent;

    Transform Make(Vector3 position, Quaternion rotation)
    {
        var instance = Reparents ? UnityEngine.Object.Instantiate(prefab, position, rotation, spawnPool.transform) : UnityEngine.Object.Instantiate(prefab, position, rotation);
        instance.gameObject.name = prefab.name + (++made).ToString("000");
        return instance;
    }

    internal void Preload()
    {
        Prune();
        for (int i = spawnedList.Count + despawnedList.Count; i < preloadAmount; i++)
        {
            var instance = Make(prefab.position, prefab.rotation);
            instance.gameObject.SetActive(false);
            despawnedList.Add(instance);
        }
    }

    // A despawned instance when there is one, else a new one from the prefab; placed, activated and sent OnSpawned.
    public Transform SpawnInstance(Vector3 position, Quaternion rotation)
    {
        Prune();
        Transform instance;
        if (despawnedList.Count > 0) { instance = despawnedList[0]; despawnedList.RemoveAt(0); }
        else instance = Make(position, rotation);
        spawnedList.Add(instance);
        if (Reparents) instance.SetParent(spawnPool.transform, true);
        instance.position = position;
        instance.rotation = rotation;
        instance.gameObject.SetActive(true);
        instance.gameObject.SendMessage("OnSpawned", spawnPool, SendMessageOptions.DontRequireReceiver);
        return instance;
    }

    internal bool Holds(Transform instance) => despawnedList.Contains(instance);

    internal bool DespawnInstance(Transform instance)
    {
        if (!spawnedList.Remove(instance)) return false;
        despawnedList.Add(instance);
        instance.gameObject.SendMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
        instance.gameObject.SetActive(false);
        return true;
    }
}
