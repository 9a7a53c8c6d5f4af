/*
 * Emits a burst of particles and, when given a target transform or a non-zero world point, pulls
 * them toward it, reporting each particle that disappears as a hit. Set stores the target and
 * callbacks, tunes the particle system, and starts EmissionRoutine plus, when a target exists,
 * AttractionRoutine. The two routines share emissionRoutineDone and intentionAmount, the running
 * count of particles emitted but not yet reported. When the attraction loop ends, it fires the
 * remaining hit callbacks and the last-hit callback, waits for the system to die, and despawns.
 */
using UnityEngine;
using System.Collections;

public class AttractedParticles : SpawnableProp {

    [SerializeField]
    private AnimationCurve emissionDelayCurve;
    [SerializeField]
    private AnimationCurve attractionPowerCurve;
    [SerializeField]
    private AnimationCurve amountToParticleCount;

    public ParticleSystem ParticleSystem { get; private set; }
    public delegate void EventHandler();
    private EventHandler onParticleHit;
    private EventHandler onLastParticleHit;
    private EventHandler onParticleSpawn;
    public float StartSizeDefault { get; private set; }
    private Transform target;
    private Vector3 targetPosition;
    private Vector3 position { get { return target ? target.position : targetPosition; } }
    
    private bool emissionRoutineDone;
    private int intentionAmount;

    protected override void Awake() {
        base.Awake();
        this.ParticleSystem = GetComponent<ParticleSystem>();
        this.StartSizeDefault = ParticleSystem.startSize;
    }

    /// <summary>
    /// Returns the number of particles actually emitted. An amount of 10 or less is used as is. A
    /// larger amount is capped at 2000 and mapped through amountToParticleCount, so 1000 gives
    /// amountRel 0.5, and a curve value of 40 there with a multiplier of 1 yields 40 particles,
    /// never fewer than 1.
    /// </summary>
    public int Set(Transform target = null, Vector3 targetPosition = default(Vector3), int amount = 10,
        EventHandler onParticleHit = null, EventHandler onLastParticleHit = null, EventHandler onParticleSpawn = null,
        float sizeMult = 1, float _particleMultiplier = 1, bool isExp = false) {

        this.target = target;
        this.targetPosition = targetPosition;
        this.onParticleHit = onParticleHit;
        this.onLastParticleHit = onLastParticleHit;
        this.onParticleSpawn = onParticleSpawn;
        ParticleSystem.startSize = this.StartSizeDefault * sizeMult;
        // Single-particle bursts live longer (2.5 s, or 0.8 s when isExp is set). Larger bursts
        // live 1 s.
        if (amount < 2)
            ParticleSystem.startLifetime = isExp ? 0.8f : 2.5f;
        else
            ParticleSystem.startLifetime = 1;
        // A zero targetPosition sets full gravity even when a target transform is given.
        if (targetPosition == default(Vector3))
            ParticleSystem.gravityModifier = 1;
        // Drops particles left from an earlier use of this object so they are not counted as hits.
        ParticleSystem.Clear();

        int realAmount = amount;
        if (amount > 10) {
            if (amount > 2000) amount = 2000;
            float amountRel = Mathf.InverseLerp(0, 2000, amount);
            realAmount = Mathf.Max(1, Mathf.CeilToInt(amountToParticleCount.Evaluate(amountRel) * _particleMultiplier));
        }

        StartCoroutine (EmissionRoutine(realAmount));
        // default(Vector3) is the origin, so a fixed point exactly at the world origin counts as
        // no target, and no attraction or despawn is started here.
        if (target || targetPosition != default(Vector3))
            StartCoroutine(AttractionRoutine());

        return realAmount;
    }

    private IEnumerator EmissionRoutine(int amount) {

        // Reset before the first yield so an AttractionRoutine started by the same Set call sees
        // emission as still running.
        emissionRoutineDone = false;
        intentionAmount = 0;
        yield return new WaitForEndOfFrame();

        ParticleSystem.randomSeed = (uint)(Random.value * 100000f);
        for (var i = 0; i < amount; i++) {
            ParticleSystem.Emit(1);
            if (onParticleSpawn != null)
                onParticleSpawn();
            intentionAmount++;
            // The curve at fraction i/amount picks a delay between 0 and 0.05 s, so a curve value
            // of 0.5 waits 0.025 s. Delays of 0.002 s or less emit the next particle in the same
            // frame.
            var delay = Mathf.Lerp(0, 0.05f, emissionDelayCurve.Evaluate((float)i / amount));

            if (delay > 0.002f)
                yield return new WaitForSeconds(delay);
        }

        emissionRoutineDone = true;
    }

    private IEnumerator AttractionRoutine() {
        bool fixedPos = !target && targetPosition != default(Vector3);
        Vector3 posScreen = Vector3.zero;
        // The screen point is taken once. Each frame, a ray from the active camera through it
        // gives the destination 100 units out.
        if (!fixedPos) posScreen = DropContainer.GetScreenPoint(target);

        while (ParticleSystem.IsAlive() || !emissionRoutineDone) {
            if (target && !target.gameObject.activeInHierarchy) break;
            // GetParticles fills at most the buffer's length. Only the first particlesAmount
            // entries are meaningful.
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ParticleSystem.particleCount + 1];
            int particlesAmount = ParticleSystem.GetParticles(particles);

            // Once emission has finished, the loop ends early if no particle in the buffer has
            // lifetime left.
            if (emissionRoutineDone) {
                var isAlive = false;
                for (var i = 0; i < particles.Length; i++)
                    if (particles[i].remainingLifetime > 0) {
                        isAlive = true;
                        break;
                    }
                if (!isAlive) break;
            }

            Vector3 pos;
            if (!fixedPos) {
                Ray ray = GameCamera.CameraActive.ScreenPointToRay(posScreen);
                pos = transform.InverseTransformPoint(ray.GetPoint(100));
            } else pos = transform.InverseTransformPoint(targetPosition);

            for (var i = 0; i < particlesAmount; i++) {
                // Progress runs from 0.1 at birth to 1.1 at death. A particle with 0.4 of 1 s left
                // has progress 0.7, and the curve's value there is the fraction of the way it
                // jumps toward pos this frame.
                var progress = 1.1f - particles[i].remainingLifetime / particles[i].startLifetime;
                particles[i].position = Vector3.Lerp(particles[i].position, pos, attractionPowerCurve.Evaluate(progress));
            }

            if (onParticleHit != null) {
                // Particles that vanished since the last frame count as hits. With intentionAmount
                // 12 and 9 alive, there are 3 calls, and the count resets to 9 for the next frame.
                int hits = intentionAmount - particlesAmount;
                intentionAmount = particlesAmount;
                for (var i = 0; i < hits; i++)
                    onParticleHit();
            }

            ParticleSystem.SetParticles(particles, particlesAmount);
            yield return new WaitForEndOfFrame();
        }
        
        if (onParticleHit != null) {
            // One is subtracted from the remaining difference. With 4 unreported and none alive,
            // onParticleHit runs 3 times, then onLastParticleHit runs once.
            int hits = intentionAmount - ParticleSystem.GetParticles(new ParticleSystem.Particle[ParticleSystem.particleCount + 1]) - 1;
            for (var i = 0; i < hits; i++)
                onParticleHit();
        }

        if (onLastParticleHit != null)
            onLastParticleHit();

        // Includes child systems, so despawning waits for every sub-emitter to finish.
        while(ParticleSystem.IsAlive(true))
            yield return null;

        Despawn();
    }
} 
