/*
 * Pooled UI object that records its spawning pool and returns itself to it on Despawn.
 */
using UnityEngine;

public class SpawnableUI : MonoBehaviour {

    protected SpawnPool pool;

    protected virtual void OnSpawned(SpawnPool pool) {
        this.pool = pool;
    }

    protected virtual void OnDespawned() {

    }

    public virtual void Despawn() {
        pool.Despawn(transform, pool.transform);
    }
}
