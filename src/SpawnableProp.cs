/*
 * Base for pooled scene objects. It caches its transform and gameObject, remembers the pool from
 * OnSpawned, and on Despawn fires a one-shot onDespawn callback before returning itself to that
 * pool. ExpireRoutine waits for DurationRoutine, which subclasses override, then despawns.
 */
using UnityEngine;
using System.Collections;

public class SpawnableProp : MonoBehaviour {

	protected SpawnPool pool;
	protected Transform transform;
	protected GameObject gameObject;

    public delegate void EventHandler();
    public EventHandler onDespawn;

    protected virtual void Awake() {
		transform = base.transform;
		gameObject = base.gameObject;
	}

    protected virtual void OnSpawned(SpawnPool pool) {
		this.pool = pool;
	}

    protected virtual void OnDespawned() {
        
	}

    public virtual void Despawn() {
        if (onDespawn != null) {
            onDespawn();
            // Cleared so subscribers fire at most once per spawn and do not carry over to the
            // object's next use.
            onDespawn = null;
        }

        pool.Despawn (transform, pool.transform);
	}

    protected virtual IEnumerator ExpireRoutine() {
        yield return StartCoroutine(DurationRoutine());
		Despawn ();
	}

    protected virtual IEnumerator DurationRoutine() {
        yield return null;
	}
}
