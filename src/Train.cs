/*
 * Drives the train view of an EntityTrain owner. It keeps one carriage per owner request, cloned
 * from a hidden template and spaced along negative x. SendTrain moves it away along a reversed
 * route and SummonTrain brings it in. PathDone sets availability from IsGoingBack and enables
 * tapping only on arrival. Init must supply the owner before Player.OnAfterLoaded fires OnLoad,
 * which positions the train and its carriages.
 */
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;

public class Train : Vehicle, IEntityView, IClickable
{
	public const string locale_key = "train";

	public static Train instance;

	[SerializeField]
	Carriage wagonPrefab;

	public Animator myAnimator;

	/// <summary>
	/// Carriage i sits at the template position plus i times this offset; index 3 ends up 6 units
	/// further along negative x.
	/// </summary>
	readonly Vector3 wagonOffset = new Vector3(-2, 0, 0);
	[SerializeField, Tooltip("Обычная скорость")]
	float defaultSpeed = 1f;
	[SerializeField, Tooltip("Скорость при возвращении за кристаллы")]
	float speedUpSpeed = 0.5f;

	public System.Action<Train> OnUpdateCarriages;

	[System.NonSerialized]
	public List<Carriage> Carriages = new List<Carriage>();

	[SerializeField]
	protected BezierPath path2;

	[SerializeField]
	protected BezierPath pathSpeedUp;

	[SerializeField]
	protected BezierPath pathLocked;

	[SerializeField]
	protected ParticleSystem smokeAnim;

	[System.NonSerialized]
	public EntityTrain Owner;

	/// <summary>
	/// Reads Owner directly, so Owner must be set by Init before this is used.
	/// </summary>
	public override bool unlocked { get { return Owner.EntityRailway.IsAvailible; } }

	/// <summary>
	/// OnLoad treats a positive value as a reason to park the train at the start of path.
	/// </summary>
	long cooldown { get { return Owner.NextArriveTime; } }

	public void Init(EntityBase _base, EntityData _data)
	{
		// The as cast leaves Owner null for a non-train entity; no subscription happens then, and
		// OnLoad logs and returns.
		Owner = _base as EntityTrain;
		if (Owner != null)
			Owner.OnGenerate += UpdateWagons;
	}

	/// <summary>
	/// The empty override keeps the base Start from running, since it does not call base.Start.
	/// </summary>
	protected override void Start ()
	{
		
	}

	void OnLoad(Player p, bool isFirst)
	{
		if (Owner == null)
		{
			Debug.Log("Parent entity for train is not loaded");
			return;
		}

		ToggleWiggle(false);

		UpdateWagons();
		LoadCarriages();

		// On a locked railway, the train starts on pathLocked with IsGoingBack set. PathDone
		// therefore leaves it unavailable when that route ends.
		if (!Owner.EntityRailway.IsAvailible)
		{
			transform.position = pathLocked[0];
			IsGoingBack = true;
			Set(pathLocked.nodes);
		}
		else if (!unlocked || cooldown > 0)
		{
			transform.position = path[0];
		}
	}

	public void UpdateWagons()
	{
		// Resizes the carriage list to the owner's request count. It clones the template under the
		// template's parent, or destroys carriages from the end, then feeds each carriage its
		// request.
		int size = Owner.Requests.Length;

		if (Carriages.Count < size)
		{
			for (int i = Carriages.Count; i < size; i++)
			{
				Carriage wagon = Instantiate(wagonPrefab.gameObject).GetComponent<Carriage>();
				wagon.Train = this;
				wagon.Index = i;
				Transform t = wagon.transform;
				t.SetParent(wagonPrefab.transform.parent, false);
				t.position = wagonPrefab.transform.position + wagonOffset * i;
				// Clones copy the inactive state the template received in Awake, so each one must
				// be activated.
				wagon.gameObject.SetActive(true);
				Carriages.Add(wagon);
				// Completion is wired to the owner only when the active player is the current one.
				if (Player.Active.IsCurrent())
				{
					wagon.OnComplete += Owner.OnComplete;
				}
			}
		}
		else if (Carriages.Count > size)
		{
			while (Carriages.Count > size)
			{
				Destroy (Carriages.Last().gameObject);
				Carriages.Remove (Carriages.Last());
			}
		}

		for (int i = Carriages.Count - 1; i >= 0; i--)
		{
			var wagon = Carriages[i];
			EntityRailway.Request request;
			if (i < Owner.Requests.Length)
			{
				// A null request slot is replaced by an empty Request, so every carriage is
				// initialized with a non-null value.
				request = Owner.Requests[i] ?? new EntityRailway.Request();
			}
			else
			{
				request = new EntityRailway.Request();
			}
			wagon.Init(request);
		}
		Extensions.Execute(OnUpdateCarriages, this);
	}

	public override void OnReturn()
	{
		base.OnReturn();

		AudioController.Play(locale_key, transform);
	}

	protected override void Awake()
	{
		base.Awake();
		// Last Awake wins the static instance. The template is hidden so only the clones are
		// visible.
		instance = this;

		Player.OnAfterLoaded += OnLoad;
		wagonPrefab.gameObject.SetActive (false);

		Carriages = new List<Carriage>();
	}

	protected void OnDestroy()
	{
		// Unhooks the static load event so a destroyed train is not called after reloads.
		Player.OnAfterLoaded -= OnLoad;

		if (Owner != null)
		{
			Owner.OnGenerate -= UpdateWagons;
			Owner.Unsubscribe();
		}
	}

	public void SendTrain(EventHandler onReturn = null, bool speedUp = false)
	{		
		// Leaving requires the train to be present and unlocked. IsGoingBack = true makes PathDone
		// mark it unavailable at the end of the route.
		if (!available || !unlocked)
			return;

		IsGoingBack = true;

		SetReturnOnce(onReturn);
		
		speed = speedUp ? speedUpSpeed : defaultSpeed;

		// Uses the dedicated reversePath when one is assigned, otherwise path's nodes in reverse
		// order.
		Set(reversePath != null ? reversePath.nodes : path.reverseNodes);
	}
	public void SetDefaultPosition()
	{
		transform.position = pathSpeedUp[0];
	}
	public void SummonTrain(EventHandler onReturn = null, bool speedUp = false)
	{
		// Arrival requires the train to be away and unlocked. It is teleported to the start of
		// pathSpeedUp or path2 before following it.
		if (available || !unlocked)
			return;
		IsGoingBack = false;
		SetReturnOnce(onReturn);

		iTween.Stop(gameObject);
		smokeAnim.Stop ();
		speed = speedUp ? speedUpSpeed : defaultSpeed;

		transform.position = speedUp ? pathSpeedUp [0] : path2[0];
		speed = speedUp ? speedUpSpeed : defaultSpeed;
		Set(speedUp ? pathSpeedUp.nodes : path2.nodes);
	}

	protected override void PathDone()
	{
		myAnimator.CrossFade ("Off", 0f);

		// Arriving (IsGoingBack false) makes the train available and re-enables the carriage and
		// train colliders so taps work; leaving leaves them disabled.
		available = !IsGoingBack;

		if (available)
		{
			SetCarriegesCollider (true);
			collider.enabled = true;
		}
		OnReturn();
		smokeAnim.Stop ();
	}

	protected override void PathBegin()
	{
		base.PathBegin ();

		smokeAnim.Play ();

		myAnimator.CrossFade ("On", 0f);

		SetCarriegesCollider (false);
	}

	void SetCarriegesCollider(bool enable)
	{
		foreach (var wagon in Carriages)
		{
			wagon.MyCollider.enabled = enable;
			// Carriages move exactly while their colliders are off, which is the whole time the
			// train is on a path.
			wagon.Go(!enable);
		}
	}

	/// <summary>
	/// Pairs requests with carriages in order, ignoring requests beyond the carriage count. For
	/// example, 3 carriages with 2 requests leave carriage 2 cleared for the current player or
	/// given an empty request otherwise.
	/// </summary>
	public void InitCarriages()
	{
		if (!unlocked)
		{
			foreach (var wagon in Carriages)
			{
				wagon.Clear();
			}
			return;
		}
		
		int i = 0, count = Carriages.Count;
		foreach (var request in Owner.Requests)
		{
			if (i < count)
			{
				Carriages[i].Init(request);
				i++;
			}
		}

		if (i < count)
		{
			for (; i < count; i++)
			{
				if (Players.ActiveOrLoading.IsCurrent())
					Carriages[i].Clear();
				else
					Carriages[i].Init(new EntityRailway.Request() );
			}
		}
	}

	void LoadCarriages()
	{	
		int reqSize = Owner.TaskCount;
		
		// Does nothing when the carriage count already matches the owner's task count.
		if (Carriages == null || Carriages.Count == reqSize)
			return;

		InitCarriages();
	}

	public void OnTap()
	{
		if (Owner != null)
		{
			Owner.TakeRewards();
		}
	}
}
