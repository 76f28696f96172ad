/*
 * Base for pooled props. The pool is stored on spawn. Despawn runs onDespawn once and returns the
 * object under the pool's transform. ExpireRoutine waits for DurationRoutine, one frame here,
 * before despawning.
 */
using UnityEngine;
using System;
using System.Collections;

public class SpawnableProp : MonoBehaviour
{
    public delegate void EventHandler();

    protected SpawnPool pool;
    /// <summary>
    /// These hide the inherited transform and gameObject members with values cached in Awake.
    /// </summary>
    protected Transform transform;
    protected GameObject gameObject;

    public SpawnableProp.EventHandler onDespawn;

    protected virtual void Awake()
    {
        transform = GetComponent<Transform>();
        gameObject = base.gameObject;
    }

    protected virtual void OnSpawned(SpawnPool pool)
    {
        this.pool = pool;
    }

    protected virtual void OnDespawned()
    {}

    public virtual void Despawn()
    {
        if(onDespawn != null)
        {
            onDespawn();
            // Cleared after firing so a reused instance won't call old handlers.
            onDespawn = null;
        }
        pool.Despawn(transform, pool.transform);
    }

    protected virtual IEnumerator ExpireRoutine()
    {
        yield return StartCoroutine(DurationRoutine());
        Despawn();
    }

    protected virtual IEnumerator DurationRoutine()
    {
        yield return null;
    }
}
