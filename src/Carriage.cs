using System;
using Mimenia.SDK;
using UnityEngine;

/// <summary>
/// One wagon of the train: holds a railway request; a tap while the player holds the goods completes it. Loaded wagons show their boxes until the reward is taken.
/// </summary>
public class Carriage : MonoBehaviour, IClickable
{
	[NonSerialized] public Train Train;
	[NonSerialized] public int Index;

	public event Action<EntityRailway.Request> OnComplete;

	[SerializeField] Collider myCollider;
	[SerializeField] GameObject boxes;
	[SerializeField] Animator animator;

	public Collider MyCollider => myCollider;

	EntityRailway.Request request;

	public void Init(EntityRailway.Request _request)
	{
		request = _request;
		boxes.SetActive(false);
	}

	public void Clear()
	{
		request = null;
		boxes.SetActive(false);
	}

	/// <summary>Shows the boxes of a completed request.</summary>
	public void Load()
	{
		boxes.SetActive(request != null && request.IsComplete);
	}

	public void TakeReward()
	{
		boxes.SetActive(false);
	}

	public void Go(bool _go)
	{
		animator.CrossFade(_go ? "On" : "Off", 0f);
	}

	/// <summary>
	/// Completes the request when the player holds its goods; the owner takes them (EntityTrain.OnComplete).
	/// </summary>
	public void OnTap()
	{
		if (request == null || request.BaseQuest == null || request.IsComplete || !request.BaseQuest.ready)
			return;
		request.IsComplete = true;
		Load();
		OnComplete.Execute(request);
	}
}
