/*
 * Drives a vehicle along a BezierPath's node transforms with a coroutine and reports when it is
 * parked again. Summon runs the forward node list; Send runs the reverse list (or a separate
 * reversePath), and PathDone then chains a forward run, so a send is a round trip. Set restarts
 * StartPathRoutine, which first turns the vehicle toward the second node, then moves it along an
 * eased spline for length divided by Speed seconds, calling OnMove each frame. The calls share
 * available, IsGoingBack and ReturnTime, and one-shot return handlers fire through OnReturn once
 * the vehicle is available again. Tilt and wiggle are cosmetic pivot animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Tools;

public class Vehicle : MonoBehaviour
{
    #region AUX GARBAGE
    [SerializeField] protected BezierPath path;
    /// <summary>
    /// Set by Send and read by PathDone, which starts a forward run after a run that had this flag
    /// set instead of finishing.
    /// </summary>
    protected bool IsGoingBack = false;
    protected bool IsPathReversed = false;
    /// <summary>
    /// Optional; when null, Send drives path.reverseNodes and marks IsPathReversed instead.
    /// </summary>
    [SerializeField] protected BezierPath reversePath;
    /// <summary>
    /// False from PathBegin until a forward run ends, so Summon is ignored while the vehicle is
    /// parked and Send is ignored while it is moving.
    /// </summary>
    public bool available { get; protected set; }
    public virtual bool unlocked { get { return true; } }
    protected Collider collider;
    public bool FixedRotation = false;
    public string locale_key = "vehicle";
    public delegate void EventHandler();
    public event EventHandler onReturn;
    protected EventHandler onReturnOnce;
    /// <summary>
    /// -1 means no estimate; Send and Summon only fill it when negative, so a repeated call keeps
    /// the first estimate until OnReturn clears it.
    /// </summary>
    public long ReturnTime = -1;

    public virtual float Speed
    {
        get { return speed; }
    }

    public virtual void OnReturn()
    {
        // When this player is not current, the estimate and the handlers are left untouched.
        if (!Player.Active.IsCurrent()) { return; }
        
        ReturnTime = -1;

        if(onReturn != null)
        {
            onReturn();
            // Only the one-shot handler is dropped; handlers added through the public event stay
            // subscribed.
            onReturn -= onReturnOnce;
        }
    }

    /// <summary>
    /// A new one-shot handler takes the place of the one still waiting, so only one fires on the
    /// return and is removed; without one, the waiting one stays.
    /// </summary>
    protected void SetReturnOnce(EventHandler _onReturn)
    {
        if (_onReturn == null) return;
        onReturn -= onReturnOnce;
        onReturnOnce = _onReturn;
        onReturn += onReturnOnce;
    }

    protected Easing.EaseFunction PathEasing = Easing.easeInOutSine;

    #region MATH
    /// <summary>
    /// Sums the gaps between consecutive non-null nodes, divides by Speed, rounds, adds 3 and
    /// scales by mult. Example: 20 units at speed 5 gives 4, so (4 + 3) * 2 = 14 for a send.
    /// </summary>
    public int TimeInWay(Transform[] path, int mult = 2)
    {
        float dist = 0;
        for (int i = 1; i < path.Length; i++)
        {
            // Если переход
            if (path[i] != null && path[i - 1] != null)
            {
                dist += Vector3.Distance(path[i].position, path[i - 1].position);
            }
        }
        float time = dist / Speed;
        // 1 для Summon, 2 для Send, 3 для Distractor так как там другой маршрут
        return mult * (Mathf.RoundToInt(time) + 3);
    }

    /// <summary>
    /// Estimates from the current position: the distance to the nearest node plus segment lengths
    /// from that node's index on, divided by Speed, rounded, plus 5. Example: 3 + 12 units at speed
    /// 5 gives 3 + 5 = 8.
    /// </summary>
    public int TimeInWay()
    {
        Transform closestNode = path.nodes.First(null);
        foreach (Transform n in path.nodes)
        {
            if (Vector3.Distance(transform.position, n.position) < Vector3.Distance(transform.position, closestNode.position))
            {
                closestNode = n;
            }
        }
        // Index 0 is raised to 1 because the loops read the node before i.
        int closestNodeIndex = path.nodes.IndexOf(closestNode) == 0 ? 1 : path.nodes.IndexOf(closestNode);
        float dist = Vector3.Distance(transform.position, closestNode.position);
        if (IsPathReversed)
        {
            for (int i = closestNodeIndex; i < path.reverseNodes.Length - 1; i++)
            {
                dist += Vector3.Distance(path.nodes[i].position, path.nodes[i - 1].position);
            }
        }
        else
        {
            for (int i = closestNodeIndex; i < path.nodes.Length - 1; i++)
            {
                dist += Vector3.Distance(path.nodes[i].position, path.nodes[i - 1].position);
            }
        }
        float time = dist / Speed;
        return Mathf.RoundToInt(time) + 5;
    }

    #endregion

    #endregion AUX GARBAGE

    public void MoveToEndPosition()
    {
        // StopCoroutine by name only stops the run that Set started by name.
        StopCoroutine("StartPathRoutine");

        transform.position = path[path.nodes.Length - 1];

        available = true;
        // PathDone still consults IsGoingBack, so a vehicle that was sent starts its forward run
        // from here.
        PathDone();
    }

    float tiltAngle = 0;

    #region PRESETS
    [SerializeField] protected float speed = 5;
    [Header("Tilt")]
    [SerializeField] protected float tiltPower = 15;
    protected bool tiltRoutineDone = true;

    [Header("Wiggle")]
    [SerializeField] protected AnimationCurve wigglePositionCurve;
    [SerializeField] protected AnimationCurve wiggleRotationCurve;
    [SerializeField] protected Transform wigglePivot;
    protected FloatLinearTweener wiggleTweener;
    protected Vector3 originalWigglePosition;
    [SerializeField] protected float wigglePower = 0.15f;
    #endregion

    protected virtual void Awake()
    {
        collider = GetComponent<Collider>();
        if (path != null) transform.position = path[0];
        else Debug.LogError("Path is null");
        originalWigglePosition = wigglePivot.transform.localPosition;
    }

    protected virtual void Start()
    {
        // Every vehicle drives its forward path once on start.
        Set(path.nodes);
    }

    protected virtual void OnDisable()
    {
        // Deactivating the GameObject stops its coroutines, so the flag is reset to let ToggleTilt
        // start the tilt again later.
        tiltRoutineDone = true;
    }

    public virtual void SpeedUp(EventHandler onReturn = null)
    {
        Summon(onReturn);
    }

    #region SEND/SUMMON
    public void Send(EventHandler onReturn = null)
    {
        if (!available || !unlocked) return;

        if (ReturnTime < 0) ReturnTime = Clocks.time + TimeInWay(path.reverseNodes);
        IsGoingBack = true;

        SetReturnOnce(onReturn);

        if (reversePath == null) { IsPathReversed = true; }
        else { IsPathReversed = false; }

        Set(reversePath == null ? path.reverseNodes : reversePath.nodes);
    }

    public void Summon(EventHandler onReturn = null, int skipPoints = 0)
    {
        if (available || !unlocked)
        {
            return;
        }

        if (ReturnTime < 0) ReturnTime = Clocks.time + TimeInWay(path.nodes, 1);
        
        IsPathReversed = false;
        IsGoingBack = false;
        
        SetReturnOnce(onReturn);

        if (skipPoints > 0)
        {
            List<Transform> t = new List<Transform>();
            t.AddRange(path.nodes);

            // Drops nodes from the front but keeps at least two, which StartPathRoutine needs.
            // Example: 6 nodes with skipPoints 2 keep the last 4; skipPoints 10 keeps the last 2.
            int length = Mathf.Max(path.nodes.Length - skipPoints, 2);
            while (t.Count > length)
            {
                t.RemoveAt(0);
            }
            // Jumps forward to the new first node only when the vehicle is farther from the end
            // than that node, so it never moves backwards.
            if (Vector3.Distance(transform.position, path.nodes[path.nodes.Length - 1].position) > Vector3.Distance(t[0].position, path.nodes[path.nodes.Length - 1].position))
                transform.position = t[0].position;
            if (!FixedRotation) transform.rotation = Quaternion.LookRotation(t[1].position - t[0].position);
            Set(t.ToArray());
        }
        else
        {
            Set(path.nodes);
        }
    }
    #endregion

    #region SETTING POSITIONS
    #region SET
    /// <summary>
    /// Stopping first means a new call replaces any run in progress; a locked vehicle ends up with
    /// no run at all.
    /// </summary>
    protected virtual void Set(Transform[] path)
    {
        StopCoroutine("StartPathRoutine");
        if (!unlocked)
        {
            return;
        }
        StartCoroutine("StartPathRoutine", path);
    }

    protected IEnumerator StartPathRoutine(Transform[] path)
    {
        PathBegin();

        var nextPoint = path[1].position;
        // Target yaw toward the second node, ignoring height difference.
        var targetRotation = Quaternion.LookRotation(new Vector3(nextPoint.x, transform.position.y, nextPoint.z) - transform.position);
        Quaternion startRotation = transform.rotation;
        float turnProgress = 0f;

        if (!FixedRotation)
        {
            var tiltEnabled = !tiltRoutineDone;
            // The tilt is stopped while the rotation is flattened to pure yaw, and restarting it
            // reads the new yaw as its baseline, so the snap is not taken as a turn.
            ToggleTilt(false);
            yield return null;
            transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(startRotation.eulerAngles.y, targetRotation.eulerAngles.y, turnProgress), 0);

            if (tiltEnabled)
            {
                ToggleTilt(true);
            }

            while (turnProgress != 1)
            {
                yield return null;
                // Progress grows by half of deltaTime, so the turn takes two seconds.
                turnProgress = Mathf.Clamp01(turnProgress + Time.deltaTime * 0.5f);
                transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(startRotation.eulerAngles.y, targetRotation.eulerAngles.y, turnProgress), 0);
            }
        }

        // Hook for subclasses to wait before moving; the base version ends at once.
        yield return StartPathPrepareRoutine();

        float length = 0;
        for (int i = 1; i < path.Length; i++)
        {
            length += Vector3.Distance(path[i].position, path[i - 1].position);
        }

        var trans = transform;
        float time = length / Speed;
        float pos = 0;
        // pos grows by deltaTime / time, so it reaches 1 after length / Speed seconds, while
        // PathEasing slows the start and end.
        float timestep = 1/time;
        var prePath = iTween.PreparePath(path);
        int numSections = path.Length;

        while (pos < 1)
        {
            var prev = trans.position;
            
            float posEased = PathEasing(0, 1, pos);
            Vector3 pnt = iTween.Interp(prePath, posEased);
            // Picks the node section for the rotation blend. Example: 4 nodes and eased position
            // 0.6 give 2.4, so node 2 with u = 0.4 toward node 3; at 1.0 the index is capped at 3.
            int targetPointInPath = Mathf.Min(Mathf.FloorToInt(posEased * numSections), numSections - 1);
            float u = posEased * numSections - targetPointInPath;

            trans.position = pnt;
            
            OnMove(trans, prev, pnt, Interp(path[targetPointInPath], path.GetClamped(targetPointInPath + 1), u));
                    
            pos += Time.deltaTime * timestep;
            yield return null;
        }

        PathDone();
    }

    protected virtual void OnMove(Transform _trans, Vector3 _positionPrevious, Vector3 _positionCurrent, Quaternion _nodeRotation)
    {
        // Faces along the frame's movement by looking one step further ahead; the node rotation is
        // left for subclasses.
        if (!FixedRotation) _trans.LookAt(_positionCurrent + _positionCurrent - _positionPrevious);
    }

    private Quaternion Interp(Transform _a, Transform _b, float _amount)
    {
        _amount = Mathf.Clamp01(_amount);

        // The fraction is eased with a cubic curve before blending the two node rotations.
        return Quaternion.SlerpUnclamped(_a.rotation, _b.rotation, Easing.easeInOutCubic(0f, 1f, _amount));
    }

    protected virtual void PathBegin()
    {
        available = false;
        collider.enabled = false;
    }

    protected virtual IEnumerator StartPathPrepareRoutine()
    {
        yield break;
    }

    protected virtual void PathDone()
    {
        // After the outbound leg of a send the vehicle turns around and drives the forward path;
        // only the end of a forward run frees it and fires the return handlers.
        available = !IsGoingBack;

        if (!available)
        {
            IsGoingBack = false;
            IsPathReversed = false;
            Set(path.nodes);
        }
        else
        {
            OnReturn();
            collider.enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// Splits deltaTime, capped at 1, into millisecond steps, each lerping by 0.001 * strength.
    /// Example: strength 5 and 0.016 seconds give 16 steps of 0.5%, leaving about 92% of the
    /// distance.
    /// </summary>
    private static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int steps = Mathf.RoundToInt(deltaTime * 1000f);
        deltaTime = 0.001f * strength;

        for (int i = 0; i < steps; ++i)
        {
            from = Mathf.Lerp(from, to, deltaTime);
        }
        return from;
    }

    #region TILT
    public void ToggleTilt(bool active)
    {
        // tiltRoutineDone being true means no tilt is running, so a request for the current state
        // does nothing.
        if (active == !tiltRoutineDone)
            return;
        if (active)
        {
            StartCoroutine("TiltRoutine");
        }
        else
        {
            StopCoroutine("TiltRoutine");
            tiltRoutineDone = true;
            tiltPivot.localRotation = Quaternion.identity;
        }
    }

    [SerializeField]
    protected Transform tiltPivot;

    private IEnumerator TiltRoutine()
    {
        tiltRoutineDone = false;

        float yRotation = transform.localRotation.eulerAngles.y;

        while (true)
        {
            float y = Mathf.DeltaAngle(transform.localRotation.eulerAngles.y, yRotation);
            yRotation = transform.localRotation.eulerAngles.y;
            // The yaw change since last frame pushes the angle. Example: a 2 degree turn with
            // tiltPower 15 shifts tiltAngle by 30 before the spring pulls it back.
            tiltAngle += y * tiltPower;
            // Slowly bring the angle back to 0
            tiltAngle = SpringLerp(tiltAngle, 0f, 5f, Time.deltaTime);
            tiltPivot.localRotation = Quaternion.Euler(0, 0, -tiltAngle);
            yield return null;
        }
    }
    #endregion TILT
    #endregion CONTROLS
    #region WIGGLE
    protected void ToggleWiggle(bool active)
    {
        // The tweener is added on first use and keeps writing curve values to the wiggle pivot
        // from then on.
        if (!wiggleTweener)
        {
            wiggleTweener = gameObject.AddComponent<FloatLinearTweener>();
            wiggleTweener.Set(0, 0, 1f, 0.5f, 0.5f, (value) => {
                wigglePivot.localPosition = originalWigglePosition + new Vector3(0, wigglePositionCurve.Evaluate(value) * wigglePower, 0);
                wigglePivot.localRotation = Quaternion.Euler(0, 0, wiggleRotationCurve.Evaluate(value) * wigglePower);
            });
        }

        if (active)
        {
            wiggleTweener.to = 1f;
            // Each finish reverses the direction, so the wiggle ping-pongs until it is switched
            // off.
            wiggleTweener.onFinished = (bool direction) => {
                if (direction) wiggleTweener.PlayReverse();
                else wiggleTweener.PlayForward();
            };
            wiggleTweener.PlayForward();
        }
        else
        {
            // The ping-pong handler is cleared and the target becomes 0.5, so one last forward
            // play runs and then stops.
            wiggleTweener.to = 0.5f;
            wiggleTweener.onFinished = null;
            wiggleTweener.PlayForward();
        }
    }
    #endregion
}
