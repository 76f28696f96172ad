/*
 * A pooled particle effect that despawns once its particles have died, checking every half second.
 * It can also track a target, copying the target's position each frame along with either the
 * target's rotation or a fixed configured one. Following ends with a Despawn when the target is
 * destroyed or inactive, or when the effect stops being alive.
 */
using UnityEngine;
using System.Collections;

public class SpawnableShuriken : SpawnableProp
{
    public ParticleSystem particleSystem { get; protected set; }

    protected bool alive;
    protected Transform target;

    [SerializeField]
    protected bool constrainSpecificRotation;
    [SerializeField]
    protected Vector3 targetRotationEulers;
    protected Quaternion targetRotation;

    protected override void Awake()
    {
        base.Awake();
        // Uses the ParticleSystem on this object, or failing that the one on the first child.
        particleSystem = gameObject.GetComponent<ParticleSystem>() ? gameObject.GetComponent<ParticleSystem>() : transform.GetChild(0).GetComponent<ParticleSystem>();
        // Converted once in Awake, so later changes to the eulers are not picked up.
        targetRotation = Quaternion.Euler(targetRotationEulers);
    }

    protected override void OnSpawned(SpawnPool spawnPool)
    {
        base.OnSpawned(spawnPool);
        alive = true;
        StartCoroutine(ExpireRoutine());
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        if (particleSystem)
        {
            particleSystem.Clear(true);
        }
        alive = false;
        target = null;
    }

    public void SetTarget(Transform target)
    {
        this.target = target;

        StartCoroutine(FollowTarget());
    }

    protected virtual IEnumerator FollowTarget()
    {
        while (alive && target && target.gameObject.activeInHierarchy)
        {
            transform.position = target.position;
            transform.rotation = constrainSpecificRotation ? targetRotation : target.rotation;
            yield return null;
        }

        Despawn();
    }

    protected override IEnumerator DurationRoutine()
    {
        // IsAlive(true) also checks child systems, so the effect lasts until every child has
        // finished.
        while (particleSystem.IsAlive(true))
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
}
