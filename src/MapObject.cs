/*
 * Links a map entity's data to its scene object, marking its footprint on the navigation grid
 * through Map.ApplyNavArea, owning its box colliders and click state, and playing scale and
 * selection animations. Init takes the entity view, sizes the node lists and adds the object to a
 * static activation queue. One shared coroutine drains that queue a few objects per frame,
 * enabling colliders; SetCollider then writes the footprint and raises OnInit. OnDisable releases
 * the nodes and safety-zone entries the object holds and raises OnRemove. Flipping mirrors a 2D
 * scaling root and rewrites the footprint unless a drag is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Pathfinding;
using Mimenia.SDK.Entities;
using UnityEngine.Rendering;
using Mimenia.SDK.Tools;

public class MapObject : MonoBehaviour, IMapObject, IClickChargeable, IClickable, IEventSystemHandler
{
	public enum Type { Normal = 0, YardUnit = 1, Yard = 2, FreeWalker = 3, NormalWithSafety = 4 }
	public enum AreaType { Normal, NoCheck = 1, Clicker, }

	static public Action<MapObject> OnInit, OnRemove;
	static public readonly List<MapObject> objectList = new List<MapObject> ();

	[NonSerialized]
	public ComponentMapObjectData data;
	[NonSerialized]
	public EntityView View;
	[HideInInspector]
	public GraphNode node;
	/// <summary>
	/// Set once the activation queue reaches this object; before that, changing IsClickable only
	/// records the flag.
	/// </summary>
	bool collidersInitialized;
	bool _isClickable;
	bool isFlipped;
	public bool Is2DRoot;
	public Transform ScalingRoot;
	Vector3 baseScale;
	public Func<MapObject, EntityData, GraphNode, bool> NodeIsAvailable;
	public List<GraphNode> Nodes;
	public List<GraphNode> SafetyNodes;
	public List<GraphNode> BonusNodes;
	bool isInitialized;
	/// <summary>
	/// The one shared queue-draining coroutine, null when none runs, so Init starts at most one at
	/// a time.
	/// </summary>
	static Coroutine routine;
	FloatLinearTweener tweener;
	public uint GroupMask = 1;
	public int Penalty = 500;
	/// <summary>
	/// Damps squash-and-stretch amplitudes for larger footprints; set in Init.
	/// </summary>
	float animationKoef = 1f;

	#region Properties
	public Vector3 MapSize { get; private set; }
	public Type ObjectType { get { return data != null ? data.ObjectType : Type.FreeWalker; } }
	public AreaType AreaMethod { get { return data != null ? data.AreaMethod : AreaType.NoCheck; } }
	public bool UseSafety { get { return data != null && data.UseSafety; } }
	public bool Storeable { get { return data != null && data.Storeable; } }
	public const float ColliderSinkHeight = 0.2f;
	BoxCollider[] colliders;
	/// <summary>
	/// The box this object adds to itself, only when dynamic; the Collider getter creates it lazily
	/// through SetCollider, which also completes activation.
	/// </summary>
	BoxCollider collider;
	public BoxCollider Collider
	{
		get
		{
			if ( collider == null )
			{
				SetCollider ();
			}

			return collider;
		}
	}
	public bool IsClickable
	{
		get
		{
			return _isClickable;
		}

		// Before activation only the flag changes and InitColliders applies it later; after
		// activation, an object with no cached collider array gets one through SetCollider,
		// otherwise each cached collider is toggled.
		set
		{
			if ( _isClickable == value )
			{
				return;
			}

			_isClickable = value;
			if ( colliders == null )
			{
				if ( !collidersInitialized )
				{
					return;
				}

				SetCollider ();
			} else
			{
				foreach ( var col in colliders )
				{
					col.enabled = value;
				}
			}
		}
	}
	public bool IsFlipped
	{
		get
		{
			return isFlipped;
		}

		set
		{
			SetFlipped ( value, true );
		}
	}
	/// <summary>
	/// Only a 2D root is mirrored, but MapSize is recomputed and the object re-snapped either way.
	/// With _applyToMap, drag mode restarts the drag through SwitchDrag instead of writing the
	/// footprint, and outside drag mode the footprint is written only after Init.
	/// </summary>
	public void SetFlipped( bool _isFlipped, bool _applyToMap = true )
	{
		if ( isFlipped == _isFlipped )
		{
			return;
		}

		isFlipped = _isFlipped;
		if ( Is2DRoot )
		{
			// Abs makes isFlipped alone decide the sign: a base x of 2 becomes -2 when flipped and
			// 2 otherwise.
			ScalingRoot.localScale = baseScale.SetX( Mathf.Abs( baseScale.x ) * ( isFlipped ? -1f : 1f ) );
		}

		if ( data != null )
		{
			MapSize = data.MapSize.CeilXZ ();
		}

		Map.SnapToNavGrid ( this );

		if ( !_applyToMap )
		{
			return;
		}

		if ( Map.instance.currentMode != Map.MapControlMode.Drag )
		{
			if ( isInitialized )
			{
				ApplyToMap ();
			}
			
		} else
		{
			Map.instance.SwitchDrag ( this );
		}
	}
	public Vector3 Size
	{
		get
		{
			return data.MapSize;
		}
	}
	public bool IsDynamic
	{
		get
		{
			// Free walkers and yard units count as dynamic whatever the data flag says; dynamic
			// objects get their own trigger collider in SetCollider.
			return data.IsDynamic || data.ObjectType == MapObject.Type.FreeWalker || data.ObjectType == MapObject.Type.YardUnit;
		}
	}
	public Transform BubbleNode { get { return View.BubbleNode; } }
	public Bounds BoundingBox { get { return BoundingBoxCeiled; } }
	public Bounds BoundingBoxCeiled { get { return BoundingBoxCeiledFor ( transform.position ); } }
	public Bounds BoundingBoxCeiledFor( Vector3 _position ) { return BoundingBoxCeiledFor ( _position, Size ); }

	/// <summary>
	/// The box sinks ColliderSinkHeight below the position: for a height of 2 the center is raised
	/// 0.9 and the height becomes 2.2, spanning -0.2 to 2.
	/// </summary>
	public static Bounds BoundingBoxCeiledFor( Vector3 _position, Vector3 _size )	{ return new Bounds ( _position + Vector3.up * ( ( -ColliderSinkHeight + _size.y ) * 0.5f ), _size + Vector3.up * ColliderSinkHeight ); }
	#region Obsolete properties
	[Obsolete ( "Use Draggable instead" )]
	public bool draggable { get { return Draggable; } set { Draggable = value; } }
	[Obsolete ( "Use IsClickable instead" )]
	public bool isClickable { get { return IsClickable; } set { IsClickable = value; } }
	[Obsolete ( "Use BoundingBox instead" )]
	public Bounds boundingBox { get { return BoundingBox; } }
	[Obsolete ( "Use BubbleNode instead" )]
	public Transform bubbleNode { get { return BubbleNode; } }
	#endregion
	#endregion

	#region Unity messages
	/// <summary>
	/// A Billboard child marks a 2D object and becomes the scaling root; its absolute scale is
	/// stored as the base so flips can be applied by sign. An assigned root keeps its Is2DRoot
	/// value.
	/// </summary>
	protected virtual void Awake()
	{
		gameObject.layer = LayersManager.clickableLayer;
		if ( ScalingRoot == null )
		{
			var billboard = GetComponentInChildren<Billboard> ();
			if ( billboard != null )
			{
				Is2DRoot = true;
				ScalingRoot = billboard.transform;
				baseScale = ScalingRoot.localScale.Abs ();
			} else
			{
				Is2DRoot = false;
				ScalingRoot = transform;
				baseScale = Vector3.one;
			}
		} else
		{
			baseScale = ScalingRoot.localScale.Abs ();
		}
	}
	/// <summary>
	/// The destroy handler is added on every call; OnDisable removes it. A repeat call restores the
	/// base scale magnitude while keeping flip signs, empties the node lists and rewrites the
	/// footprint without queueing again.
	/// </summary>
	public void Init()
	{
		data.Entity.OnThisEntityDestroy += OnBeforeDestroy;

		if ( isInitialized )
		{
			ScalingRoot.localScale = Vector3.Scale ( baseScale, ScalingRoot.localScale.Sign () );

			Nodes.Clear ();
			SafetyNodes.Clear ();
			BonusNodes.Clear ();
			ApplyToMap ();

			PlayAppearance ();
			return;
		}

		View = data.Entity.ViewObject;

		isInitialized = true;
		MapSize = data.MapSize.CeilXZ ();
		// A 2x2 footprint gives min(1, 3/2) = 1, while 6x6 gives 3/6 = 0.5, halving the animation
		// swing.
		animationKoef = Mathf.Min ( 1f, 3f / ( 0.5f * MapSize.x + 0.5f * MapSize.z ) );
		Nodes = new List<GraphNode> ( (int) MapSize.x * (int) MapSize.z );
		// Capacity for the surrounding ring: a 3x2 footprint gives 2*(3+2)+4 = 14.
		SafetyNodes = new List<GraphNode> ( ( (int) MapSize.x + (int) MapSize.z ) * 2 + 4 );
		// Adds a further ring: for 3x2, 14 + (3+2+4)*2 = 32.
		BonusNodes = new List<GraphNode> ( SafetyNodes.Capacity + ( ( (int) MapSize.x + (int) MapSize.z + 4 ) * 2 ) );

		// Default entities with a category wait at the back; all others go to the front and get
		// colliders first.
		if ( data.Entity.IsDefault && data.Entity.EntityData.Category != EntityCategory.None )
		{
			ActivationQueue.Add ( this );
		} else
		{
			ActivationQueue.Insert ( 0, this );
		}

		if ( routine == null )
		{
			routine = Map.instance.StartCoroutine ( ActQueue () );
		}

		PlayAppearance ();
	}

	/// <summary>
	/// Outside a full clear, removes the colliders and this component at once; during a clear it
	/// does nothing.
	/// </summary>
	private void OnBeforeDestroy(bool _isClearing)
	{
		if ( !_isClearing ) 
		{
			if ( colliders != null )
			{
				foreach ( var col in colliders )
				{
					DestroyImmediate ( col );
				}
			}
			DestroyImmediate ( this );
		}
	}

	#region Queue Logic
	public static event Action OnAllCollidersActivated;
	static List<MapObject> ActivationQueue = new List<MapObject> ( 150 );
	/// <summary>
	/// After a short delay, repeatedly takes the queue head; InitColliders and SetCollider remove
	/// it from the queue, and destroyed entries are dropped here. A frame is yielded after every
	/// fourth activated object, since i counts 0 to 3 before resetting.
	/// </summary>
	static IEnumerator ActQueue()
	{
		yield return new WaitForSeconds ( 0.15f );
		int i = 0;
		while ( ActivationQueue.Count > 0 )
		{
			var obj = ActivationQueue [ 0 ];
			if ( obj != null )
			{
				obj.InitColliders ();
				if ( i++ >= 3 )
				{
					i = 0;
					yield return null;
				}
			} else
			{
				ActivationQueue.RemoveAt ( 0 );
			}
		}

		OnAllCollidersActivated.Execute();
		routine = null;
	}

	/// <summary>
	/// Clickable objects take the full SetCollider path; others only disable existing box colliders
	/// and leave the queue, so colliders stays null and no footprint is written here.
	/// </summary>
	private void InitColliders()
	{
		collidersInitialized = true;
		if ( IsClickable )
		{
			SetCollider ();
		} else
		{
			var cols = GetComponents<BoxCollider> ();
			foreach ( var col in cols )
			{
				col.enabled = false;
			}

			ActivationQueue.Remove ( this );
		}
	}
	/// <summary>
	/// Lets callers activate ahead of the queue; does nothing once colliders are cached.
	/// </summary>
	public void RequestColliders()
	{
		if ( colliders == null )
		{
			SetCollider ();
		}
	}
	#endregion
	/// <summary>
	/// Resizes the self-added collider to the current data, then rewrites the footprint, which
	/// happens even without a collider.
	/// </summary>
	public void ResetCollider()
	{
		if ( collider != null )
		{
			var size = data.MapSize;
			if ( Is2DRoot && ScalingRoot.gameObject == gameObject )
			{
				var x = size.x;
				var z = size.z;
				var diagonal = Mathf.Sqrt ( x * x + z * z );
				var coverScale = diagonal / size.x;
				size *= coverScale;

				collider.center = Vector3.zero + Vector3.up * ( data.MapSize.y * .5f );
				collider.size = size;
			} else
			{
				collider.center = Vector3.up * ( ( -ColliderSinkHeight + size.y ) * 0.5f );
				collider.size = size + Vector3.up * ColliderSinkHeight;
			}
		}

		ApplyToMap ();
	}
	/// <summary>
	/// Dynamic objects add a trigger box plus a kinematic, gravity-free rigidbody once. Every
	/// object then caches all its box colliders, sets them to the click state, leaves the queue,
	/// writes the footprint and raises OnInit.
	/// </summary>
	private void SetCollider()
	{
		if ( IsDynamic )
		{
			if ( collider == null )
			{
				collider = gameObject.AddComponent<BoxCollider> ();

				var rb = GetComponent<Rigidbody> () ?? gameObject.AddComponent<Rigidbody> ();
				if ( rb != null )
				{
					rb.isKinematic = true;
					rb.useGravity = false;
				}
			}

			collider.isTrigger = true;
			var size = data.MapSize;
			// When the billboard root is this transform, the box is scaled so X spans the
			// footprint diagonal: 3x4 gives diagonal 5, factor 5/3, X 5 and Z about 6.67, with the
			// center at half the unscaled height.
			if ( Is2DRoot && ScalingRoot.gameObject == gameObject )
			{
				var x = size.x;
				var z = size.z;
				var diagonal = Mathf.Sqrt ( x * x + z * z );
				var coverScale = diagonal / size.x;
				size *= coverScale;

				collider.center = Vector3.zero + Vector3.up * ( data.MapSize.y * .5f );
				collider.size = size;
			} else
			{
				collider.center = Vector3.up * ( ( -ColliderSinkHeight + size.y ) * 0.5f );
				collider.size = size + Vector3.up * ColliderSinkHeight;
			}
		}

		colliders = GetComponents<BoxCollider> ();
		foreach ( var col in colliders )
		{
			col.enabled = IsClickable;
		}

		ActivationQueue.Remove ( this );
		ApplyToMap ();
		OnInit.Execute ( this );
	}
	#region Map operations
	/// <summary>
	/// The category is read from the builder's target entity when the data entity is an
	/// EntityBuilder. Fences write no nav area.
	/// </summary>
	public void ApplyToMap( bool _forceClear = false )
	{
		var bld = data.Entity as EntityBuilder;
		var category = bld != null ? bld.Entity.Category : data.Entity.EntityData.Category;
		if ( category != EntityCategory.Fence )
		{
			Map.ApplyNavArea ( BoundingBox, this, forceClear: _forceClear );
		}
		// A house's fence is laid around it where it now stands.
		if ( bld == null && category == EntityCategory.House )
		{
			Mimenia.SDK.Fences.HouseFenceBuilder.Instance.ReBuild ( data.Entity.ID );
		}
	}
	#endregion

	protected virtual void OnEnable()
	{
		objectList.Add ( this );
	}
	/// <summary>
	/// Undoes activation: restores the base scale magnitude, removes this object from safety zones,
	/// and releases its nodes.
	/// </summary>
	protected virtual void OnDisable()
	{
		if ( data != null )
		{
			data.Entity.OnThisEntityDestroy -= OnBeforeDestroy;
		}

		if ( ScalingRoot != null )
		{
			ScalingRoot.localScale = Vector3.Scale ( baseScale, ScalingRoot.localScale.Sign () );
		}

		objectList.Remove ( this );
		if ( SafetyNodes != null )
		{
			foreach ( var node in SafetyNodes )
			{
				if ( node == null )
				{
					continue;
				}

				if ( node.SafetyZones == null )
				{
					continue;
				}

				node.SafetyZones.Remove ( this );
			}
			SafetyNodes.Clear ();
		}

		if ( Nodes != null )
		{
			foreach ( var node in Nodes )
			{
				// Released nodes lose the penalty and owner this object gave them.
				node.Penalty = 0;
				node.mapObject = null;
			}
			Nodes.Clear ();
		}

		if ( BonusNodes != null )
		{
			BonusNodes.Clear ();
		}
		ActivationQueue.Remove ( this );
		OnRemove.Execute ( this );
	}

	protected virtual void OnDestroy()
	{
	}
	#endregion

	#region on touch

	public virtual void OnTap ()
	{
		if ( data != null )
		{
			data.OnObjectSelect ();
		}
	}

	/// <summary>
	/// Ignored unless Draggable; the handler's return value is not used and Select runs regardless.
	/// </summary>
	public virtual void OnLongPress()
	{
		if ( !Draggable )
		{
			return;
		}

		if ( onMapObjectLongPress != null )
		{
			onMapObjectLongPress.Invoke ( this );
		}
		Select ();
	}
	public delegate bool EventHandler(MapObject mapObject);

	public bool Draggable = true;
	static public EventHandler onMapObjectSelect, onMapObjectLongPress;

	public void StartDrag( Action _onDragConfirm = null, Action _onDragCancel = null)
	{
		Map.instance.StartDrag ( this, _onDragConfirm, _onDragCancel );
	}

	#region selection
	/// <summary>
	/// Pumps, hides both highlights, creates the selection tween once and plays it forward.
	/// </summary>
	public virtual void Select()
	{
		Pump();

		SelectionHighlight.instance.Hide();
		RoadHighlight.instance.Hide();
		SetupSelectionTweener ();

		if ( tweener )
		{
			tweener.PlayForward();
		}
	}

	public virtual void Deselect()
	{
		SelectionHighlight.instance.Hide();
		if ( tweener )
		{
			tweener.PlayReverse();
		}
	}

	/// <summary>
	/// Jumps the tween to its end value without animating.
	/// </summary>
	public void SelectSkipToEnd()
	{
		if ( tweener != null )
		{
			tweener.value = tweener.to;
		}
	}
	#endregion
	#endregion

	#region debug gizmo
	/// <summary>
	/// Footprint nodes are drawn as solid green, bonus nodes as yellow wire and safety nodes as red
	/// wire.
	/// </summary>
	public void OnDrawGizmos()
	{
		if ( data == null )
		{
			return;
		}
		var col = Color.green;
		col.a = 0.5f;
		Gizmos.color = col;
		foreach ( var node in Nodes )
		{
			var pos = ( Vector3 ) ( node.position );
			Gizmos.DrawCube ( pos, new Vector3 ( 1f, 0.05f, 1f ) );
		}

		col = Color.yellow;
		col.a = 0.5f;
		Gizmos.color = col;
		foreach ( var node in BonusNodes )
		{
			var pos = ( Vector3 ) ( node.position );
			Gizmos.DrawWireCube ( pos, new Vector3 ( 1f, 0.05f, 1f ) );
		}

		col = Color.red;
		col.a = 0.5f;
		Gizmos.color = col;
		foreach ( var node in SafetyNodes )
		{
			var pos = ( Vector3 ) ( node.position );
			Gizmos.DrawWireCube ( pos, new Vector3 ( 1f, 0.05f, 1f ) );
		}
	}
	public void OnDrawGizmosSelected()
	{
		if ( data == null )
		{
			return;
		}

		// Taking the sink back out shows only the visible height, and the white rectangle marks
		// the base at the object's position.
		var size = BoundingBox.size - Vector3.up * ColliderSinkHeight;
		var pos = BoundingBox.center + Vector3.up * ColliderSinkHeight * .5f;
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube ( pos, size );
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube ( pos - new Vector3 ( 0f, size.y * .5f, 0f ), new Vector3 ( BoundingBox.size.x, 0f, BoundingBox.size.z ) );
	}
	#endregion
	/// <summary>
	/// Pulls a factor toward one by animationKoef: at 0.5, (1.1, 0.8, 1.1) becomes (1.05, 0.9,
	/// 1.05).
	/// </summary>
	private Vector3 AnimKoef(Vector3 _vec)
	{
		return Vector3.one + ( _vec - Vector3.one ) * animationKoef;
	}

	/// <summary>
	/// Squash then stretch over 0.3 s; 2D roots keep Z at 1 and use baseScale.
	/// </summary>
	public void Pump()
	{
		if ( !Is2DRoot )
		{
			TweenScaleMulti.Begin( ScalingRoot.gameObject, 0.3f, Vector3.one, new Vector3[] { Vector3.one, AnimKoef( new Vector3 ( 1.1f, 0.8f, 1.1f ) ), AnimKoef( new Vector3 ( .95f, 1.1f, .95f ) ), Vector3.one } );
		}else
		{
			TweenScaleMulti.Begin ( ScalingRoot.gameObject, 0.3f, baseScale, new Vector3[] { Vector3.one, AnimKoef( new Vector3 ( 1.1f, 0.8f, 1f ) ), AnimKoef( new Vector3 ( .95f, 1.1f, 1f ) ), Vector3.one } );
		}
	}

	/// <summary>
	/// Like Pump, but starts from ColliderSinkHeight-scaled so the object grows in.
	/// </summary>
	public void PlayAppearance()
	{
		if ( !Is2DRoot )
		{
			TweenScaleMulti.Begin( ScalingRoot.gameObject, 0.3f, Vector3.one, new Vector3[] { Vector3.one * ColliderSinkHeight, AnimKoef( new Vector3 ( 1.1f, 0.8f, 1.1f ) ), AnimKoef( new Vector3 ( .95f, 1.1f, .95f ) ), Vector3.one } );
		}else
		{
			TweenScaleMulti.Begin ( ScalingRoot.gameObject, 0.3f, baseScale, new Vector3[] { new Vector3 ( ColliderSinkHeight, ColliderSinkHeight, 1f  ), AnimKoef( new Vector3 ( 1.1f, 0.8f, 1f ) ), AnimKoef( new Vector3 ( .95f, 1.1f, 1f ) ), Vector3.one } );

		}
	}

	public void StartDisney(GameObject obj)
	{
		TweenScaleDisney.Begin ( obj, 2, baseScale, new Vector3[] { Vector3.one, new Vector3 ( 1.05f, 0.95f, 1.05f ), new Vector3 ( .95f, 1.05f, .95f ), Vector3.one } );
	}

	public void StopDisney(GameObject obj) { TweenScaleDisney.Stop ( obj ); }

	public void StartDisney()
	{
		if ( !Is2DRoot )
		{
			TweenScaleDisney.Begin ( ScalingRoot.gameObject, 2, Vector3.one, new Vector3[] { Vector3.one, new Vector3 ( 1.05f, 0.95f, 1.05f ), new Vector3 ( .95f, 1.05f, .95f ), Vector3.one } );
		}else
		{
			TweenScaleDisney.Begin ( ScalingRoot.gameObject, 2, baseScale, new Vector3[] { Vector3.one, new Vector3 ( 1.05f, 0.95f, 1.05f ), new Vector3 ( .95f, 1.05f, .95f ), Vector3.one } );
		}
	}

	public void StopDisney()	{ TweenScaleDisney.Stop ( ScalingRoot.gameObject ); }

	/// <summary>
	/// Created once; only with a child is it configured, lifting the first child by one unit.
	/// Sorting order goes to 1, but bare SpriteRenderers change only if all were 0, leaving custom
	/// orders alone.
	/// </summary>
	void SetupSelectionTweener()
	{
		if ( tweener )
		{
			return;
		}

		tweener = gameObject.AddComponent<FloatLinearTweener> ();

		if ( transform.childCount > 0 )
		{
			var sg = gameObject.GetComponentInChildren<SortingGroup> ( true );
			var srs = gameObject.GetComponentsInChildren<SpriteRenderer> ( true );
			var child = transform.GetChild ( 0 );
			var restPosition = child.localPosition;
			var raisedPosition = restPosition + Vector3.up;

			var applySortingOrder = true;
			if ( sg != null )
			{
				sg.sortingOrder = 1;
			} else
			{
				for ( int i = 0; i < srs.Length; i++ )
				{
					if ( srs [ i ].sortingOrder != 0 )
					{
						applySortingOrder = false;
						break;
					}
				}
				if ( applySortingOrder )
				{
					for ( var i = 0; i < srs.Length; i++ )
					{
						srs [ i ].sortingOrder = 1;
					}
				}
			}

			tweener.Set( 1f, 1f, .6f, 2.5f, 2.5f, ( value ) =>
			{
				for ( int i = 0; i < srs.Length; i++ )
				{
					var sr = srs [ i ];
					if ( sr == null )
					{
						continue;
					}
					var c = sr.color;
					c.a = value;
					sr.color = c;
				}

				// Squaring eases the drop: at 0.5 the child is a quarter of the way from raised to
				// rest.
				child.localPosition = Vector3.Lerp ( raisedPosition, restPosition, value * value );
			}, ( val ) =>
			{
				// Only after reverse play it pumps the data, restores the sorting order and
				// destroys the tween so the next Select builds a fresh one.
				if ( tweener.direction == false )
				{
					data.Pump ();
					if ( applySortingOrder )
					{
						if ( sg != null )
						{
							sg.sortingOrder = 0;
						} else
						{
							for ( int i = 0; i < srs.Length; i++ )
							{
								srs [ i ].sortingOrder = 0;
							}
						}
					}

					Destroy ( tweener );
				}
			} );
		}
	}
	#region IMapObject
	GameObject IMapObject.gameObject { get { return gameObject; } }
	Transform IMapObject.transform { get { return transform; } }
	#endregion
}
