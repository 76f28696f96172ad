// Stand-in for Path-o-logical PoolManager: the PoolManager.Pools registry of spawn pools by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PoolManager
{
    public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

// Pools by name. A SpawnPool registers itself when it wakes and leaves when destroyed; destroyed pools (a scene reset) are dropped on access.
public class SpawnPoolsDict : IEnumerable<KeyValuePair<string, SpawnPool>>
{
    readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

    void Prune()
    {
        foreach (var key in pools.Where(p => p.Value == null).Select(p => p.Key).ToArray()) pools.Remove(key);
    }

    // A new GameObject named after the pool, holding a SpawnPool; an existing live pool of that name is returned as it is.
    public SpawnPool Create(string poolName)
    {
        if (TryGetValue(poolName, out var existing)) return existing;
        var pool = new GameObject(poolName).AddComponent<SpawnPool>();
        pool.poolName = poolName;
        Add(pool);
        return pool;
    }

    internal void Add(SpawnPool pool)
    {
        Prune();
        if (pools.TryGetValue(pool.poolName, out var other) && !ReferenceEquals(other, pool)) { Debug.LogWarning("PoolManager: a pool named " + pool.poolName + " already exists; " + pool.name + " is not registered."); return; }
        pools[pool.poolName] = pool;
    }

    internal void Remove(SpawnPool pool)
    {
        foreach (var key in pools.Where(p => ReferenceEquals(p.Value, pool)).Select(p => p.Key).ToArray()) pools.Remove(key);
        Prune();
    }

    public bool ContainsKey(string poolName) { Prune(); return poolName != null && pools.ContainsKey(poolName); }

    public bool TryGetValue(string poolName, out SpawnPool pool)
    {
        Prune();
        pool = null;
        return poolName != null && pools.TryGetValue(poolName, out pool);
    }

    public SpawnPool this[string poolName] =>
        TryGetValue(poolName, out var pool) ? pool : throw new KeyNotFoundException("PoolManager: there is no pool named '" + poolName + "'.");

    public int Count { get { Prune(); return pools.Count; } }

    public IEnumerator<KeyValuePair<string, SpawnPool>> GetEnumerator() { Prune(); return pools.ToList().GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
