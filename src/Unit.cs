/*
 * Moves a unit by one coroutine at a time: straight moves through points, random wandering in a
 * rectangle given in local or world space, wandering between boxes of a UnitPath with simple crowd
 * avoidance, and Bezier paths driven by iTween. Every Move method first calls StopWalking, which
 * ends the stored coroutine. All routines report progress through MoveStart, MoveStep and
 * MoveStop, which steer the appearance and raise OnMove and OnStop. Pause sets IsPaused for a
 * time, and the point and wander loops hold still while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[SelectionBase]
public class Unit : MonoBehaviour
{
	public        Transform           appearanceNode;
	public        Transform           appearancePrefab;
	public        UnitAppearance      appearance;
	public        Transform           bubbleNode;

	/// <summary>
	/// Transform all movement works on, through its localPosition; Awake fills it with this
	/// object's transform when left unset.
	/// </summary>
	public        Transform           Trans;
	protected     Action<Unit>        onStop;
	protected     Action<Unit, Vector3> onMove;
	private       EntityView          _view;
	/// <summary>
	/// The one running movement coroutine; IsWalking reports it, and StopWalking stops and clears
	/// it.
	/// </summary>
	private       Coroutine           moveCoroutine;
	
	public float  WaitMin = 1.5f;
	public float  WaitMax = 4.5f;

	private Coroutine pauseRoutine;
	public bool IsPaused;
	
	/// <summary>
	/// Offset from position to destination at the last step, not normalized; zeroed on start and
	/// stop, and compared between units in DoLocalAvoidance.
	/// </summary>
	protected Vector3 MoveVector = Vector3.zero;

	public event Action<Unit> OnStop
	{
		add
		{
			onStop += value;
		}
		remove
		{
			onStop -= value;
		}
	}

	public event Action<Unit,Vector3> OnMove
	{
		add
		{
			onMove += value;
		}
		remove
		{
			onMove -= value;
		}
	}

	public bool IsMoving { get; protected set; }


	/// <summary>
	/// Despawns the current appearance, then spawns the prefab under appearanceNode, or uses a
	/// UnitAppearance on this object when there is no prefab.
	/// </summary>
	protected void SetupAppearance()
	{				
		UnitAppearance.Despawn(appearance);
		appearance =
			appearancePrefab != null ?
				UnitAppearance.Spawn(appearanceNode, appearancePrefab) :
				GetComponent<UnitAppearance>();
	}

	/// <summary>
	/// When Create adds the component, Awake runs before appearancePrefab is set, so this spawn
	/// happens only for units with a prefab assigned beforehand.
	/// </summary>
	protected virtual void Awake()
	{
		if (Trans == null)
		{
			Trans = transform;
		}
		
		if (appearance == null && appearancePrefab != null)
		{
			SetupAppearance();
		}
	}

	/// <summary>
	/// Stores the prefab and despawns the current appearance; a new one is spawned only when the
	/// prefab is not null.
	/// </summary>
	protected void SetupAppearance(Transform prefab)
	{
		appearancePrefab = prefab;
		UnitAppearance.Despawn(appearance);
		if (appearancePrefab != null)
		{
			appearance = UnitAppearance.Spawn(appearanceNode, appearancePrefab);
		}
	}

	/// <summary>
	/// Builds a unit from scratch: a root object, a child node for the appearance at the local
	/// origin, the TUnit component, and the appearance spawned from the prefab's transform.
	/// </summary>
	public static TUnit Create<TUnit>(GameObject _prefab) where TUnit : Unit
	{
		var go = new GameObject();
		var goAppear = new GameObject("appearence");

		goAppear.transform.SetParent(go.transform, false);
		goAppear.transform.localPosition = Vector3.zero;

		var unit = go.AddComponent<TUnit>();
		unit.appearanceNode = goAppear.transform;
		unit.appearancePrefab = _prefab.transform;
		unit.SetupAppearance();
		
		// The bubble node may come from the spawned appearance; if none is found, a fresh one is
		// made two units above the root and turned by Billboard toward the main camera.
		var goNode = unit.gameObject.FindChildGameObject("bubble node");
		Transform trNode;

		if (goNode == null)
		{
			goNode = new GameObject("bubble node");
			trNode = goNode.transform;
			trNode.localScale = Vector3.one;
			trNode.localPosition = new Vector3(0,2,0);
			Billboard.ApplyBillboardRotation(trNode,Camera.main,false,false,true);
		}
		else
		{
			trNode = goNode.transform;
		}

		unit.bubbleNode = trNode;
		// Passing false keeps local values, so a node found inside the appearance moves to the
		// root with its local offset unchanged.
		trNode.SetParent(go.transform,false);
			
		unit.enabled = false;
		return unit;
	}

	/// <summary>
	/// Sets up a unit whose appearance lives on its own object: the transform serves as both node
	/// and prefab, and a UnitAppearance is taken or added. Does nothing if an appearance is already
	/// set.
	/// </summary>
	public void InitManual()
	{
		if (appearance != null) return;
		appearanceNode = transform;
		appearancePrefab = transform;
		appearance = GetComponent<UnitAppearance>();
		if (appearance == null) appearance = gameObject.AddComponent<UnitAppearance>();
	}

	protected EntityView View
	{
		get { return _view ?? (_view = GetComponent<EntityView>()); }
	}

	/// <summary>
	/// Speed in units per second, since MoveStep moves at most Time.deltaTime times this per frame.
	/// </summary>
	protected virtual float GetSpeed()
	{
		return 1f;
	}

	protected virtual float GetHalfSize()
	{
		return 0.25f;
	}

	/// <summary>
	/// The UnitPath wander hands this list to CheckFree and DoLocalAvoidance, which read its Count.
	/// </summary>
	protected virtual List<Unit> GetOthers()
	{
		return null;
	}

	public bool IsWalking()
	{
		return moveCoroutine != null;
	}

	/// <summary>
	/// Acts only while a movement coroutine is stored: clears IsMoving, lets the appearance and
	/// OnStop handlers react, then stops the coroutine.
	/// </summary>
	public virtual void StopWalking()
	{
		if (moveCoroutine != null)
		{
			IsMoving = false;
			MoveStop();
			// Checked again because OnStop handlers run inside MoveStop and may call StopWalking,
			// which already clears it.
			if (moveCoroutine != null)
			{
				StopCoroutine(moveCoroutine);
				moveCoroutine = null;
			}

		}
	}

	/// <summary>
	/// A new call replaces the old timer, so the pause ends _time after the latest call, when the
	/// callback clears IsPaused.
	/// </summary>
	public void Pause(float _time)
	{
		if (pauseRoutine != null)
		{
			StopCoroutine(pauseRoutine);
			pauseRoutine = null;
		}

		IsPaused = true;
		pauseRoutine = this.CallTimeout(()=>
		{
			IsPaused = false;
		}, _time);
	}

	/// <summary>
	/// The coroutine starts only if the GameObject itself is active, yet IsMoving is set and true
	/// is returned either way.
	/// </summary>
	public virtual bool Move(Vector3 _point)
	{
		StopWalking();
		IsMoving = true;
		if (gameObject.activeSelf)
		{
			moveCoroutine = StartCoroutine(MovingRoutine(_point));
		}

		return true;
	}

	public virtual bool Move(params Vector3[] _points)
	{
		StopWalking();
		IsMoving = true;
		if (gameObject.activeSelf)
		{
			moveCoroutine = StartCoroutine(MovingRoutine(_points));
		}

		return true;
	}

	/// <summary>
	/// Hands the path to iTween; this route does not check IsPaused.
	/// </summary>
	public virtual void Move(BezierPath _path)
	{
		StopWalking();
		IsMoving = true;
		if (gameObject.activeSelf)
		{
			moveCoroutine = StartCoroutine(MovingRoutine(_path));
		}
	}

	public virtual void MoveAround(Vector3 _center, Vector2 _area)
	{
		StopWalking();

		if (gameObject.activeSelf)
		{
			moveCoroutine = StartCoroutine(WalkingRoutine(_center, _area));
		}
	}

	public virtual void MoveAroundGlobal(Vector3 _center, Vector2 _area)
	{
		StopWalking();

		if (gameObject.activeSelf)
		{
			moveCoroutine = StartCoroutine(WalkingRoutineGlobal(_center, _area));
		}
	}

	public virtual void MoveAround(UnitPath _pathData, BoxCollider _firstPoint = null)
	{
		StopWalking();
		if (gameObject.activeSelf)
		{
			// With no path, the unit wanders around its world position; Vector3(1, 0, 1) converts
			// to the Vector2 (1, 0), so targets spread ±0.5 along x and not along z.
			moveCoroutine = _pathData != null ?
				StartCoroutine(WalkingRoutine(_firstPoint, _pathData)) :
				StartCoroutine(WalkingRoutine(Trans.position, new Vector3(1, 0, 1)));
		}
	}

	private IEnumerator MovingRoutine(BezierPath _path)
	{
		if (_path.count == 0)
		{
			StopWalking();
			yield break;
		}
        
		float speed = GetSpeed();
		
		float length = 0;
		// The tween time is the path length divided by speed.
		for (int i = 1, l = _path.count; i < l; i++)
		{
			// For example, nodes 3 and then 4 apart give a length of 7, so at speed 2 the tween
			// lasts 3.5 seconds.
			length += Vector3.Distance(_path[i], _path[i - 1]);
		}

		var pos = _path.nodes.First().position;
		// The unit snaps to the first node in world space; when the tween ends, iTween calls
		// StopWalking by name, which ends this routine.
		Trans.position = pos;

		MoveStart(pos);

		var prevPos = Trans.localPosition;
		
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", _path.nodes,
			"time", length / speed,
			"looktime", 0.5f,
			"easetype", "linear",
			"oncomplete", "StopWalking"));
		
		yield return null;
		
		while (true)
		{
			pos = Trans.localPosition;
			// Speed 0 means MoveStep moves nothing itself; the target is the position extrapolated
			// one frame ahead, e.g. (0,0,0) then (0,0,1) gives (0,0,2), so the appearance faces
			// the motion and OnMove fires.
			MoveStep(Trans, pos + pos - prevPos, 0);
			prevPos = pos;
			
			yield return null;
		}
	}

	private IEnumerator MovingRoutine(params Vector3[] _path)
	{
		if (_path.Length == 0)
		{
			StopWalking();
			yield break;
		}

		float speed = GetSpeed();
		int pointIndex = 0;
		
		yield return null;

		while (pointIndex < _path.Length)
		{
            // Clearing IsMoving ends only the current leg; it is set again here for the next
            // point.
            IsMoving = true;
			var destination = _path[pointIndex];

			if (pointIndex == 0)
			{
				MoveStart(destination);
			}

			// A squared distance of 0.3 means a point counts as reached within about 0.55 units.
			while ((Trans.localPosition - destination).sqrMagnitude >= 0.3f && IsMoving)
			{
				if (!IsPaused)
				{
					MoveStep(Trans, destination, speed);
				}
				yield return null;
			}

			// The random wait comes between points only, not after the last; a pause is waited out
			// after each leg.
			if (++pointIndex < _path.Length)
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(WaitMin, WaitMax));
			}
			while (IsPaused)
			{
				yield return null;
			}
		}

		StopWalking();
	}

	private IEnumerator WalkingRoutine(Vector3 _center, Vector2 _area)      // Бродит вокруг заданной точки
	{
		float speed = GetSpeed();
        while (true)
		{
			float halfYardWidth = _area.x * .5f;
			float halfYardHeight = _area.y * .5f;
            IsMoving = true;

            // Picks a target in a rectangle around _center, e.g. an area of (4, 2) gives x within
            // ±2 and z within ±1; it is compared with localPosition, so _center is in the parent's
            // space.
            var destination = _center +
				new Vector3(UnityEngine.Random.Range(-halfYardWidth, halfYardWidth), 0,
					UnityEngine.Random.Range(-halfYardHeight, halfYardHeight));

			MoveStart(destination);
			while ((Trans.localPosition - destination).sqrMagnitude >= 0.3f && IsMoving)
			{
				if (!IsPaused)
				{
					MoveStep(Trans, destination, speed);
				}
				yield return null;
			}
			MoveStop();

			yield return new WaitForSeconds(UnityEngine.Random.Range(WaitMin, WaitMax));
			while (IsPaused)
			{
				yield return null;
			}
		}
	}
    
	private IEnumerator WalkingRoutineGlobal(Vector3 _center, Vector2 _area)      // Бродит вокруг заданной точки
	{
		var parent = Trans.parent;
		float speed = GetSpeed();
        float halfYardWidth = _area.x * .5f;
        float halfYardHeight = _area.y * .5f;
        
        while (true)
        {
            IsMoving = true;
            
            var destination = _center +
                new Vector3(UnityEngine.Random.Range(-halfYardWidth, halfYardWidth), 0,
                    UnityEngine.Random.Range(-halfYardHeight, halfYardHeight));
		        
            if (parent != null)
            {
                // _center and the random target are in world space; converting to the parent's
                // space lets the loop compare them with localPosition.
                destination = parent.InverseTransformPoint(destination);
            }

            MoveStart(destination);
            while ((Trans.localPosition - destination).sqrMagnitude >= 0.3f && IsMoving)
            {
                if (!IsPaused)
                {
                    MoveStep(Trans, destination, speed);
                }
                yield return null;
            }
            MoveStop();

            yield return new WaitForSeconds(UnityEngine.Random.Range(WaitMin, WaitMax));
            while (IsPaused)
            {
                yield return null;
            }
        }
	}

	protected bool CheckFree(Vector3 _destination)
	{
		return CheckFree(_destination, GetOthers(), GetHalfSize());
	}

	protected float? DoLocalAvoidance()
	{
		return DoLocalAvoidance(GetOthers(), GetHalfSize());
	}

	/// <summary>
	/// Returns true when the point is taken: some other unit stands closer than 0.75 of _size, e.g.
	/// 0.1875 for the default 0.25. Null entries and the view's own entity are skipped.
	/// </summary>
	protected bool CheckFree(Vector3 _destination, List<Unit> _others, float _size)
	{
		for (int i = _others.Count - 1; i >= 0; i--)
		{
			var unit = _others[i];

			if (unit == null || unit == View.Entity) continue;

			if ((_destination - unit.Trans.localPosition).magnitude < _size * 0.75f)
			{
				return true;
			}
		}

		return false;
	}

	protected float? DoLocalAvoidance(List<Unit> _others, float _size)
	{
		// Holds the distance to the last unit looked at, even one out of range, and is returned
		// when any unit was near.
		float distance = float.MaxValue;
		bool anyNearby = false;
		float collisionSimulation = _size * 2;
		float deltaTime = Time.deltaTime * 3;

		for (int i = 0; i < _others.Count; i++)
		{
			var unit = _others[i];

			if (unit == null || unit == View.Entity) continue;

			var len = Trans.localPosition - unit.Trans.localPosition;
			distance = len.magnitude;
			if (distance >= collisionSimulation) continue;

			anyNearby = true;

			// MoveVector is not normalized, so this dot also grows with both units' step lengths;
			// it is clamped below at -0.35.
			float angleCos = Mathf.Max(-0.35f, Vector3.Dot(MoveVector, unit.MoveVector));
			// With size 0.25, distance 0.2 and deltaTime 0.02: sizeDiff = 0.05 × 0.06 = 0.003 and
			// forwardDiff = 0.3 × 0.06 × 0.5 = 0.009; sizeDiff is zero unless units are closer
			// than the size.
			float sizeDiff = Mathf.Max(0, _size - distance) * deltaTime;
			float forwardDiff = Mathf.Max(0, collisionSimulation - distance) * deltaTime * 0.5f;

			// Opposite headings push apart and sideways along the perpendicular (len.z, 0,
			// -len.x); near-square headings push half apart and a quarter sideways; otherwise the
			// full push is along len alone.
			if (angleCos < 0)
			{
				Trans.localPosition += len * sizeDiff * 0.5f;
				Trans.localPosition -= (angleCos - 0.1f) * new Vector3(len.z, 0, -len.x) * forwardDiff;
			}
			else if (Math.Abs(angleCos) < 0.01f)
			{
				Trans.localPosition += len * sizeDiff * 0.5f;
				Trans.localPosition += new Vector3(len.z, 0, -len.x) * forwardDiff * 0.25f;
			}
			else
			{
				Trans.localPosition += len * sizeDiff;
			}
		}

		return anyNearby ? (float?) distance : null;
	}
    
	private IEnumerator WalkingRoutine(BoxCollider currentPoint, UnitPath _pathData)
	{
		BoxCollider previousPoint = null;
		if (currentPoint == null)
		{
			currentPoint = _pathData.GetNearest(Trans.position);
		}
		
		float speed = GetSpeed();
		float size = GetHalfSize();

		var units = GetOthers();

		while (true)
		{
			int fails = 0;
			bool failed = false;

			Vector3 destination;

			// Draws targets until one is free or five draws have failed, so at most six; after
			// that the last target is used even if taken.
			while (true)
			{
				destination = currentPoint.GetRandomPoint(true, true, Trans.parent);
				if (!CheckFree(destination, units, size) || fails >= 5) 
					break;
				fails++;
			}
			
			float failTimeout = 0;
			float distPrev = float.MaxValue;
			
            IsMoving = true;
			MoveStart(destination);
			
			// Exact equality works because MoveTowards lands on the target; avoidance pushes can
			// move the unit off again.
			while (Trans.localPosition != destination && IsMoving)
			{
				if (IsPaused)
				{
					yield return null;
					continue;
				}

				MoveStep(Trans, destination, speed);

				var nearbyDistance = DoLocalAvoidance(units, size);
				// Time adds up whenever a unit is near and not farther than last frame; it is not
				// reset during a leg, so one second in total gives up the target.
				if (nearbyDistance != null && nearbyDistance.Value <= distPrev)
				{
					failTimeout += Time.deltaTime;
				}

				distPrev = nearbyDistance ?? float.MaxValue;
				
				if (failTimeout >= 1f)
				{
					failed = true;
					break;
				}
				
				yield return null;
			}

			IsMoving = false;
			MoveStop();

			// After giving up, the nearest box becomes current and the one just left counts as
			// previous for GetNext.
			if (failed)
			{
				previousPoint = currentPoint;
				currentPoint = _pathData.GetNearest(Trans.position);
			}

			var node = _pathData.GetNext(currentPoint, previousPoint);
			// After a failed leg the wait shrinks to 5 percent, e.g. 2 seconds becomes 0.1.
			yield return new WaitForSeconds(UnityEngine.Random.Range(node.WaitMin, node.WaitMax) * (failed ? 0.05f : 1f));
			while (IsPaused)
			{
				yield return null;
			}

			previousPoint = currentPoint;
			currentPoint = node.Point;
		}
	}

	/// <summary>
	/// Gives the appearance a world target by adding only the parent's position to the local
	/// destination; parent rotation and scale are not applied.
	/// </summary>
	protected virtual void MoveStart(Vector3 _destination)
	{
		MoveVector = Vector3.zero;
		appearance.OnMove((Trans.parent != null ? Trans.parent.position : Vector3.zero) + _destination, 1f);

	}

	protected virtual void MoveStep(Transform _trans, Vector3 _destination, float _speed)
	{
		appearance.OnMove((Trans.parent != null ? Trans.parent.position : Vector3.zero) + _destination, 1f);
		// Taken before the move, as the full remaining offset to the target.
		MoveVector = _destination - _trans.localPosition;
		_trans.localPosition = Vector3.MoveTowards(_trans.localPosition, _destination, Time.deltaTime * _speed);
		
		onMove.Execute(this, _destination);
	}

	protected virtual void MoveStop()
	{
		MoveVector = Vector3.zero;
		appearance.OnStop();

		// A handler that ends up here again does not call them a second time; handlers that remove
		// themselves or add others while they run keep those changes.
		if (stopping) return;
		stopping = true;
		onStop.Execute(this);
		stopping = false;
	}

	private bool stopping;

	/// <summary>
	/// Clearing IsMoving makes the movement loops leave at their next check.
	/// </summary>
	protected virtual void OnDisable()
	{
		IsMoving = false;
	}
}
