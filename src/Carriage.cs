using System;
using Mimenia.SDK;
using UnityEngine;

/// <summary>
/// One wagon of the train: holds a railway request and shows its goods until it is loaded; a tap while the player holds
/// the goods completes it, without them what is missing is shown. Loaded wagons show their boxes until the reward is taken.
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
		ShowGoods();
	}

	public void Clear()
	{
		request = null;
		boxes.SetActive(false);
		ShowGoods();
	}

	/// <summary>Shows the boxes of a completed request.</summary>
	public void Load()
	{
		boxes.SetActive(request != null && request.IsComplete);
		ShowGoods();
	}

	/// <summary>
	/// The goods of a request not loaded yet show over the wagon, as a citizen's request bubble; a tap on it is a tap on
	/// the wagon.
	/// </summary>
	void ShowGoods()
	{
		Transform node = Bubbles.GetBubbleNode(transform);
		if (request != null && request.BaseQuest != null && !request.IsComplete && request.BaseQuest.tasks.Count > 0)
			Bubbles.ShowIcon(node, request.BaseQuest.tasks[0].Item.Data.icon, OnTap);
		else
			Bubbles.Hide(node, "icon");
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
	/// Completes the request when the player holds its goods; the owner takes them (EntityTrain.OnComplete). Without
	/// them, what is missing is shown (offered for gems: once bought, the wagon is loaded).
	/// </summary>
	public void OnTap()
	{
		if (request == null || request.BaseQuest == null || request.IsComplete)
			return;
		if (!request.BaseQuest.ready)
		{
			Payment.PurchaseShortage(request.BaseQuest.tasks.ConvertAll(_task => _task.Item), Mimenia.SDK.Plugins.StatisticTag.QUEST, OnTap, () => UIBank.ShowGem(Mimenia.SDK.Plugins.StatisticTag.QUEST));
			return;
		}
		request.IsComplete = true;
		Load();
		OnComplete.Execute(request);
	}
}
