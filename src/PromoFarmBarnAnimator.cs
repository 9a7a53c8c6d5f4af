/*
 * Animates one unit of a promo farm building, driven by its owning controller. Plants are static
 * and switch between named Animator states built from the owner's AnimatorName. Animals set
 * Animator flags instead and wander a UnitPath while growing. The WalkingRoutine coroutine keeps
 * them apart from the owner's other units, detours to the nearest node when stuck, and pauses at
 * each node. The inProcess flag marks units the controller has put into an animation cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;
using Random = UnityEngine.Random;

public class PromoFarmBarnAnimator : MonoBehaviour
{
    public const string grow = "grow_{0}_{1}";
    public const string ready = "ready_";
    public const string harwest = "harvest_";
    public const string idle = "idle";

    public static event Action<FarmBarnAnimator> OnClick;
    public bool inProcess;
    private Animator anim;

    private Animator animator
    {
        get
        {
            // The Animator is cached on first use, taking the one on this object if present and
            // otherwise the first one found among the children.
            return anim ?? (anim = GetComponent<Animator>() == null ? GetComponentInChildren<Animator>() : GetComponent<Animator>());
        }
    }

    public PromoFarmBarnAnimatorsController Owner;

    [SerializeField]
    private FarmBarnAppearance appearance;

    public FarmBarmAnimState currentState = FarmBarmAnimState.idle;


    private void Reset()
    {
        appearance = GetComponentInChildren<FarmBarnAppearance>();
    }

    public void SwitchToState(string _animName)
    {
        // Without a controller there are no states to play, so the call does nothing; names
        // missing on layer 0 are only logged.
        if (animator.runtimeAnimatorController == null)
            return;

        if (animator.HasState(0, Animator.StringToHash(_animName)))
            animator.Play(_animName);
        else Debug.LogWarning("Animation with name " + _animName + " is not found");
    }

    public void SetBool(string _name, bool _value)
    {
        // Parameters are written only after a controller has claimed this unit as Owner.
        if (Owner != null)
            animator.SetBool(_name, _value);
    }

    public void SetTrigger(string _trigger)
    {
        if (Owner != null)
            animator.SetTrigger(_trigger);
    }

    public void StartAnimation(FarmBarmAnimState state, int subState = 1)
    {
        // The state is recorded and the unit marked busy before any branch, so a later
        // TryStartAnimation with the same state is refused even if nothing played.
        currentState = state;
        inProcess = true;
        if (Owner != null)
            if (!Owner.IsAnimal)
            {
                switch (state)
                {
                    case FarmBarmAnimState.grow:
                        // For example, an AnimatorName of "corn" with subState 2 plays the state
                        // "grow_corn_2".
                        SwitchToState(String.Format(grow, Owner.AnimatorName, subState));
                        break;
                    case FarmBarmAnimState.harvest:
                        SwitchToState(harwest + Owner.AnimatorName);
                        break;
                    case FarmBarmAnimState.ready:
                        SwitchToState(ready + Owner.AnimatorName);
                        break;
                }
                return;
            }
            else
            {
                switch (state)
                {
                    case FarmBarmAnimState.grow:
                        // Growing animals are neither hungry nor ready, and they start walking
                        // along the owner's path.
                        this.SetBool("IsHungry", false);
                        this.SetBool("IsReady", false);
                        MoveAround(this.Owner.GetPath());
                        break;
                    case FarmBarmAnimState.harvest:
                        this.SetBool("IsHungry", true);
                        this.SetBool("IsReady", false);
                        // Random.Range with integer bounds excludes the upper bound, so this fires
                        // one of the triggers Idle1, Idle2 or Idle3.
                        this.SetTrigger("Idle" + Random.Range(1, 4));
                        this.StopWalking();
                        break;
                    case FarmBarmAnimState.ready:
                        this.SetBool("IsHungry", false);
                        this.SetBool("IsReady", true);
                        this.SetTrigger("Idle" + Random.Range(1, 4));
                        this.StopWalking();
                        break;
                }
            }
    }

    public bool TryStartAnimation(FarmBarmAnimState state, int subState = 1)
    {
        // Refusing a repeat keeps a playing clip from restarting, and the false result lets the
        // controller skip its delay for this unit.
        if (currentState == state)
            return false;

        inProcess = true;
        StartAnimation(state, subState);
        return true;
    }

    public void TryStartAnimation(int subState)
    {
        // Growth-stage updates only reach units that the controller has already put into a cycle.
        if (!inProcess)
            return;

        inProcess = true;
        StartAnimation(FarmBarmAnimState.grow, subState);
    }

    public void StopAnimation()
    {
        // Only plants go back to idle, and only when they are not in the middle of a cycle.
        if (Owner != null && !Owner.IsAnimal)
            if (!inProcess)
                SwitchToState(idle);
    }

    public void MouseEnter(bool startJob = true)
    {
        // The unit is marked busy even when it is already in the target state and nothing else
        // happens.
        inProcess = true;
        // Under the pointer, startJob true means grow and false means harvest.
        FarmBarmAnimState state = startJob ? FarmBarmAnimState.grow : FarmBarmAnimState.harvest;
        if (currentState == state)
            return;

        StartAnimation(state, 1);

        // This call reads Owner, so Owner must be set first; for plants it spreads the same state
        // outward from this unit.
        if (!Owner.IsAnimal)
            Owner.StartGrowAnim(currentState, this);
    }

    public Vector3 myPosition => transform.position;

    public Transform Trans => this.transform;
    public bool IsMoving { get; protected set; }

    public void StopWalking()
    {
        this.IsMoving = false;
        // Stopping every coroutine ends the walking loop, since WalkingRoutine is the only
        // coroutine this component starts.
        StopAllCoroutines();
        this.MoveStop();
    }

    private void MoveStop()
    {
        appearance.OnStop();
    }

    private void MoveAround(UnitPath _pathData, BoxCollider _firstPoint = null)
    {
        // The previous walk is stopped first so that only one walking loop moves the unit.
        this.StopWalking();
        StartCoroutine(WalkingRoutine(_firstPoint, _pathData));
    }

    private float GetSpeed()
    {
        return this.Owner.speed;
    }

    private float GetSize()
    {
        // Personal radius: new destinations must be 1.25 away from other units, and units closer
        // than 0.5 are pushed apart.
        return 0.5f;
    }

    private void MoveStart(Vector3 targetPosition, Vector3 startPosition)
    {
        this.appearance.OnMove(targetPosition, startPosition, 1f);
    }

    private void MoveStep(Transform _trans, Vector3 _destination, float _speed)
    {
        // Moves in local space by at most speed times the frame time, never past the destination.
        _trans.localPosition = Vector3.MoveTowards(_trans.localPosition, _destination, Time.deltaTime * _speed);
    }

    private IEnumerator WalkingRoutine(BoxCollider currentPoint, UnitPath _pathData)
    {
        var trans = transform;
        BoxCollider previousPoint = null;
        if (currentPoint == null)
            currentPoint = _pathData.GetRandom().Point;
        var speed = GetSpeed();
        var size = GetSize();
        var units = Owner.animators;

        while (true)
        {
            Vector3 destination;
            // Выбираем точку назначения
            var fails = 0;
            var failed = false;
            while (true)
            {
                destination = currentPoint.GetRandomPoint(true, true, trans.parent);
                var collided = false;
                foreach (var anim in units)
                {
                    if (anim == this) continue;
                    var magnitude = (destination - anim.gameObject.transform.localPosition).magnitude;
                    if (magnitude < size + 0.75f)
                    {
                        collided = true;
                        break;
                    }
                }

                // The candidate is rejected if it lies within 1.25 of another unit; after six
                // attempts the last candidate is kept anyway.
                if (!collided || fails >= 5)
                    break;
                ++fails;
            }

            var failTimeout = 0f;
            var distPrev = float.MaxValue;
            IsMoving = true;
            MoveStart(destination, transform.localPosition);

            // Идём дальше, пока не упрёмся в стенку
            while (trans.localPosition != destination && IsMoving)
            {
                // Делаем шаг
                MoveStep(trans, destination, speed);

                // Проверяем что не упёрлись в других юнитов
                var dstFloat = float.MaxValue;
                var isCollided = false;
                foreach (var anim in units)
                {
                    if (anim == this) continue;
                    // Both local to the shared parent, as the destination check above.
                    var dst = trans.localPosition - anim.gameObject.transform.localPosition;
                    // This holds the distance to the last unit checked, and it is used below to
                    // tell whether the unit is still being blocked.
                    dstFloat = dst.magnitude;
                    if (dstFloat < size)
                    {
                        isCollided = true;
                        // Pushes this unit away along the separation vector, harder when closer:
                        // at a distance of 0.3 the push is the offset times 0.2 times 3 times the
                        // frame time.
                        trans.localPosition += (dst * Mathf.Max(0, size - dstFloat) * Time.deltaTime * 3f);
                    }
                }
                // Если упёрлись в стенку, запускаем таймаут после которого срабатывает фейловый путь
                if (isCollided && distPrev >= dstFloat)
                    failTimeout += Time.deltaTime;
                distPrev = dstFloat;

                // After a total of one second of being blocked, the walk to this destination is
                // abandoned.
                if (failTimeout >= 1f)
                {
                    failed = true;
                    break;
                }

                yield return null;
            }


            IsMoving = false;
            this.MoveStop();

            // Если застрял, бежим на ближайшую ноду
            if (failed)
            {
                previousPoint = currentPoint;
                // A stuck unit restarts from the path node nearest its world position.
                currentPoint = _pathData.GetNearest(trans.position);
            }

            var node = _pathData.GetNext(currentPoint, previousPoint);
            // The pause at the node is a random time between the node's WaitMin and WaitMax, cut
            // to 5% after a failed walk so that the unit leaves quickly.
            yield return new WaitForSeconds(Random.Range(node.WaitMin, node.WaitMax) * (failed ? 0.05f : 1));

            // Следующая сторона
            previousPoint = currentPoint;
            currentPoint = node.Point;
        }
    }
}
