/*
 * A pooled UI element that stores its pool on spawn and returns itself under the pool's transform
 * on Despawn.
 */
using UnityEngine;

public class SpawnableUI : MonoBehaviour
{
    protected SpawnPool pool;

    protected virtual void OnSpawned(SpawnPool pool)
    {
        this.pool = pool;
    }

    protected virtual void OnDespawned()
    {}

    public virtual void Despawn()
    {
        pool.Despawn(transform, pool.transform);
    }
}
