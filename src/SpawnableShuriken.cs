/*
 * Pooled particle effect that despawns once its particles, children included, stop. OnSpawned
 * starts ExpireRoutine, whose DurationRoutine polls every half second. SetTarget also starts
 * FollowTarget, which each frame copies the target's position and either its rotation or a fixed
 * rotation. It despawns once the target is gone or inactive or the prop is no longer alive.
 */
using UnityEngine;
using System.Collections;

public class SpawnableShuriken : SpawnableProp {

    public new ParticleSystem particleSystem { get; protected set; }
    protected bool alive;
    protected Transform target;
    [SerializeField]
    protected bool constrainSpecificRotation;
    [SerializeField]
    protected Vector3 targetRotationEulers;
    protected Quaternion targetRotation;

    protected override void Awake() {
        base.Awake();
        // Falls back to the first child's particle system when the root has none.
        particleSystem = GetComponent<ParticleSystem>() ? GetComponent<ParticleSystem>() : transform.GetChild(0).GetComponent<ParticleSystem>();
        // Computed once, so targetRotationEulers changed at runtime has no effect.
        targetRotation = Quaternion.Euler(targetRotationEulers);
    }

    protected override void OnSpawned(SpawnPool spawnPool) {
        base.OnSpawned(spawnPool);
        alive = true;
        StartCoroutine(ExpireRoutine());
    }

    protected override void OnDespawned() {
        base.OnDespawned();
        if (particleSystem)
            particleSystem.Clear(true);
        alive = false;
        // Clearing the target and alive ends any FollowTarget loop carried into the object's next
        // use.
        target = null;
    }

    public void SetTarget(Transform target) {
        this.target = target;

        StartCoroutine(FollowTarget());
    }

    protected virtual IEnumerator FollowTarget() {
        while (alive && target && target.gameObject.activeInHierarchy) {
            transform.position = target.position;
            transform.rotation = constrainSpecificRotation ? targetRotation : target.rotation;
            yield return null;
        }

        Despawn();
    }

    protected override IEnumerator DurationRoutine() {
        while (particleSystem.IsAlive(true))
            yield return new WaitForSeconds(0.5f);
    }
}
