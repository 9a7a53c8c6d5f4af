/*
 * Base component for a unit's visuals. It finds an Animator on itself or a child, registers the
 * configured state names as animator hashes, and flips the unit by negating the X scale of a
 * scaling node. Subclasses implement the move, stop, death, attack, pause, turn and flash
 * reactions. The shared helpers choose facing from the target's side relative to the camera's
 * right, drive animator bools, measure time left in the current state, and loop random idles on an
 * Animator or a Spine skeleton. Facing and triggering rely on Awake having set Transform,
 * ScalingNode and the cached right vector.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public abstract class UnitAppearance : MonoBehaviour
{
    public Animator animator = null;
    public Transform ScalingNode = null;
    protected Transform Transform = null;

    [UnityEngine.SerializeField]
    protected List<string> customAnimationStates = new List<string>();

    [UnityEngine.SerializeField]
    protected List<string> idleAnimationStates = new List<string>();

    public List<string> IdleAnimationStates
    {
        get { return idleAnimationStates; }
    }

    /// <summary>
    /// Shared by every instance and subclass. SetHash adds names at runtime, and a lookup of a name
    /// that was never registered throws KeyNotFoundException.
    /// </summary>
    protected static readonly Dictionary<string, int> customStateToHash = new Dictionary<string, int>
    {
        {"stay_hello", Hash.stay_hello},
        {"stay_wait", Hash.stay_wait},
        {"stay_3", Hash.stay_3},
        {"stay_joy", Hash.stay_joy},
        {"walk", Hash.walk},
        {"Hello", Hash.Hello}
    };

    /// <summary>
    /// The camera's right vector, captured once in Awake, so later camera rotation is not
    /// reflected.
    /// </summary>
    protected Vector3 right;  

    public abstract void OnMove(Vector3 position, float speed = 1f);
    public abstract void OnStop();
    public abstract void OnDeath();
    public abstract void OnAttack(Vector3 position);
    public abstract void OnPause();
    public abstract void TurnToPlayer();
    public abstract void Flash();

    protected virtual void CheckAnimDirection(Vector3 targetPosition)
    {
        // Dot of camera right with the direction to the target: a target straight to the screen
        // right gives 1, so Reverted becomes true. Near-zero results, such as a target along the
        // camera axis or at the same spot (its normalized zero vector gives 0), keep the current
        // facing.
        var currentDirAngle = Vector3.Dot(right, (targetPosition - Transform.position).normalized);
        if (Mathf.Abs(currentDirAngle) >= 0.001f)
            Reverted = (currentDirAngle > 0);
    }
    
    /// <summary>
    /// This overload faces by the travel direction from startPosition rather than from the unit,
    /// and reads the camera axes fresh each call, with camera forward serving as up.
    /// </summary>
    protected void CheckAnimDirection(Vector3 targetPosition, Vector3 startPosition)
    {
        var up = Camera.main.transform.forward.normalized;
        var right = Camera.main.transform.right.normalized;

        var areaDir = (targetPosition - startPosition).normalized;

        var areaDirAngleRight = Vector3.Dot(right, areaDir);
        var areaDirAngleUp = Vector3.Dot(up, areaDir);
        
        // When both dots are negative, Reverted is forced true and the method returns; e.g. up
        // -0.7 and right -0.7 give a product of 0.49 > 0 with up < 0.
        if (areaDirAngleUp * areaDirAngleRight > 0f && areaDirAngleUp < 0f)
        {
            Reverted = true;
            return;
        }

        // The horizontal check runs last, so it wins whenever it is non-negligible; e.g. up 0.7
        // and right -0.7 first set false, then true.
        if (Mathf.Abs(areaDirAngleUp) >= 0.001f)
            Reverted = (areaDirAngleUp < 0);

        if (Mathf.Abs(areaDirAngleRight) >= 0.001f)
            Reverted = (areaDirAngleRight < 0);
    }

    #region Animation control
    /// <summary>
    /// The getter reports false when there is no ScalingNode. The setter changes only the sign of X
    /// and keeps its magnitude, so setting the same value twice changes nothing.
    /// </summary>
    public virtual bool Reverted
    {
        get
        {
            return ScalingNode != null && ScalingNode.localScale.x < 0;
        }
        set
        {
            Vector3 scale = ScalingNode.localScale;
            scale.x = Mathf.Abs(scale.x) * (value ? -1 : 1);
            ScalingNode.localScale = scale;
        }
    }
    public virtual void TurnToward(Vector3 _target)
    {
        CheckAnimDirection(_target);
    }
    #endregion

    protected virtual void Awake()
    {        
        animator = GetComponent<Animator>();
        if (!animator)
            animator = GetComponentInChildren<Animator>(true);

        // Returning here also skips the Transform, ScalingNode and right setup, so a unit without
        // an Animator keeps only what the inspector assigned.
        if (animator == null)
            return;

        // Registers the inspector-listed names so that the later customStateToHash lookups in
        // AllAnimationStates and idle selection find them.
        for (int i = 0; i < customAnimationStates.Count; i++)
            SetHash(customAnimationStates[i]);

        for (int i = 0; i < idleAnimationStates.Count; i++)
            SetHash(idleAnimationStates[i]);

        Transform = transform;

        if (ScalingNode == null)
            ScalingNode = Transform;

        right = Camera.main.transform.right;

    }
    
    public void PlayAppearance()
    {      
    }

    protected virtual void OnEnable()
    {
    }
    
    #region Animation Registering

    protected void SetHash(string stateName)
    {
        if (!customStateToHash.ContainsKey(stateName))
            customStateToHash[stateName] = Animator.StringToHash(stateName);
    }

    /// <summary>
    /// Yields idMove first, then the hash of each non-null custom state; a name listed twice is
    /// yielded twice.
    /// </summary>
    protected IEnumerable<int> AllAnimationStates()
    {
        yield return Hash.idMove;
        foreach (var state in customAnimationStates)
            if (state != null)
                yield return customStateToHash[state];
    }

    public virtual void TriggerState(string _stateName)
    {
        animator.SetBool(_stateName, true);
    }

    /// <summary>
    /// Sets every known state bool false except the one equal to activeStateID, so at most one
    /// stays on; an ID not in the list turns them all off.
    /// </summary>
    public virtual void TriggerState(int activeStateID)
    {
        foreach (int waveState in AllAnimationStates())
            animator.SetBool(waveState, waveState == activeStateID);
    }
    #endregion

    #region Prefab instance management
    /// <summary>
    /// The clone is parented under the node and placed at local origin; the prefab root must carry
    /// a UnitAppearance component.
    /// </summary>
    public static UnitAppearance Spawn(Transform appearanceNode, Transform appearancePrefab)
    {
        var trans = Instantiate(appearancePrefab);
        trans.parent = appearanceNode;
        trans.localPosition = Vector3.zero;
        var appearance = trans.GetComponent<UnitAppearance>();
        appearance.PlayAppearance();
        return appearance;
    }

    public static void Despawn(UnitAppearance appearance)
    {
        if (!appearance)
            return;

        Destroy(appearance.gameObject);
    }
    #endregion

    #region Animation untilities

    public float CurrentAnimationTime()
    {
        if (!animator)
            return 0f;

        return (animator.GetCurrentAnimatorStateInfo(0).length);
    }

    /// <summary>
    /// Remaining seconds of the layer 0 state: a 2 s state at normalizedTime 0.25 leaves 1.5 s.
    /// Once normalizedTime passes 1 on a looping state, the result goes negative.
    /// </summary>
    public float CurrentAnimationTimeLeft()
    {
        if (!animator)
            return 0f;

        var state = animator.GetCurrentAnimatorStateInfo(0);
        return state.length * (1.0f - state.normalizedTime);
    }

    public Coroutine WaitForAnim(bool _precise = false)
    {
        return StartCoroutine(_precise ? RWaitForAnimPrecise() : RWaitForAnim());
    }

    IEnumerator RWaitForAnim()
    {
        yield return null; // wait for animator to update itself.
        var info = animator.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(info.length * (1.0f - info.normalizedTime));
    }

    /// <summary>
    /// Polls each frame until the layer 0 short name hash differs from the one current at the
    /// start, so it waits for as long as the animator stays in that state.
    /// </summary>
    IEnumerator RWaitForAnimPrecise()
    {
        var info = animator.GetCurrentAnimatorStateInfo(0);
        int animName = info.shortNameHash;
        while (animName == animator.GetCurrentAnimatorStateInfo(0).shortNameHash)
            yield return null;
    }

    /// <summary>
    /// Does nothing without an Animator or while it is disabled. Otherwise it optionally faces the
    /// player first, then calls TriggerState(string), which the base implements as setting a bool
    /// of that name and subclasses may replace with Play.
    /// </summary>
    public virtual void PlayCustomAnimation(string animationName, bool turnToPlayer = true)
    {
        if (!animator)
            return;

        if (!animator.enabled)
            return;

        if (turnToPlayer)
            TurnToPlayer();

        TriggerState(animationName);
    }

    #endregion

    #region Animation participants
    private float _speed;
    /// <summary>
    /// The setter forwards the value to the animator float idSpeed, so an animator must exist.
    /// </summary>
    public float speed
    {
        get { return _speed; }
        set
        {
            _speed = value;
            animator.SetFloat(Hash.idSpeed, _speed);
        }
    }

    public delegate void EventHandler();
    public EventHandler onAttackHit;
    private void AttackHit()
    {
        if (onAttackHit != null)
            onAttackHit();
    }
    #endregion
    
    #region Editor stuff
    /// <summary>
    /// Runs in the editor when values change, adding an AnimatorResetter if the object has none.
    /// </summary>
    private void OnValidate()
    {
        AnimatorResetter resetter = GetComponent<AnimatorResetter>();
        if (resetter == null)
            gameObject.AddComponent<AnimatorResetter>();
    }

    #endregion
    #region Animation concept
    /// <summary>
    /// The stop call comes before the null and empty checks, so it runs even when no new loop
    /// starts. The Animator is preferred; a SkeletonAnimation on the unit is used only when there
    /// is no animator.
    /// </summary>
    public static void StartAnimationLoop(UnitAppearance _unit, MonoBehaviour _owner, ref Coroutine _routine)
    {
        _owner.StopCoroutine(ref _routine);
        if (_unit == null || _unit.IdleAnimationStates.Count == 0)
            return;

        Animator anim = _unit.animator;
        if (anim != null)
        {
            _owner.StartCoroutine(UpdateAnimation(anim, _unit.IdleAnimationStates), ref _routine);
            return;
        }


        SkeletonAnimation spine = _unit.GetComponent<SkeletonAnimation>();
        if (spine != null)
        {
            _owner.StartCoroutine(UpdateAnimation(spine, _unit.IdleAnimationStates), ref _routine);
        }

    }

    /// <summary>
    /// Endless loop that plays a random idle, waits one frame so the state info reflects it, then
    /// waits out the remaining length before picking again. A zero-length or overrun state gives no
    /// real wait, so a new pick comes the next frame.
    /// </summary>
    private static IEnumerator UpdateAnimation(Animator _animator, List<string> _animations)
    {
        while (true)
        {
            string currentState = _animations.GetRandom();
            _animator.Play(currentState);
            yield return null;

            AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForSeconds(state.length * (1.0f - state.normalizedTime));
        }
    }

    private static IEnumerator UpdateAnimation(SkeletonAnimation _spine, List<string> _animations)
    {
        while (true)
        {
            string currentState = _animations.GetRandom();

            _spine.AnimationName = currentState;
            yield return null;

            // The remaining time is track 0's EndTime minus its current Time.
            var state = _spine.state.GetCurrent(0);
            yield return new WaitForSeconds(state.EndTime - state.Time);
        }
    }
    #endregion
}
