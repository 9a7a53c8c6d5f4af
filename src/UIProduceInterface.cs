using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The producer's window, opened by selecting the producer: its recipes (ComponentJobQueueSettings) with their
/// ingredients and times, and its queue (TaskPanel). A recipe dragged onto a producer of the same kind on the map
/// starts the job there, a tapped recipe starts it at the window's producer: the ingredients are paid through
/// Payment when the job is queued, and a full queue refuses it. The running job is sped up in UISpeedUp. It is the
/// window where goods are loaded (UILoadGoods), under which the dragged recipe's icon (ItemDragger) is drawn.
/// </summary>
public class UIProduceInterface : UILoadGoods, ITargetedWindow
{
	[SerializeField] private Text titleText;
	[SerializeField] private GUIList recipes;
	[SerializeField] private TaskPanel taskPanel;
	[SerializeField] private Button speedUpButton;
	[SerializeField] private Button closeButton;
	[SerializeField] private ItemDragger draggerPrefab;

	private EntityBase entity;
	private ComponentJobQueueData queue;
	private ItemDragger dragger;
	private ItemCraftData dragged;

	protected override void Awake()
	{
		base.Awake();
		speedUpButton.onClick.AddListener(() => Open<UISpeedUp>(entity));
		closeButton.onClick.AddListener(() => Close());
	}

	/// <summary>
	/// Opens for an entity with a job queue; false for any other.
	/// </summary>
	public override bool Open(EntityBase _entity)
	{
		var data = _entity != null ? _entity.GetData<ComponentJobQueueData>() : null;
		if (data == null)
			return false;
		if (queue != null && IsOpened)
			Unsubscribe();
		entity = _entity;
		queue = data;
		titleText.text = entity.EntityData.name.CapitalLocalize();
		recipes.Clear();
		var list = queue.Settings.RecipeList;
		for (int i = 0; i < list.Count; i++)
			((RecipePrefab)recipes.getElement(i)).Init(list[i], this, Player.Current.level >= list[i].Level);
		Subscribe();
		Refresh();
		return base.Open(_entity);
	}

	public override void OnClose()
	{
		Unsubscribe();
	}

	public EntityBase[] GetTargets()
	{
		return entity != null ? new[] { entity } : new EntityBase[0];
	}

	/// <summary>
	/// Queues the recipe at the producer once its ingredients are paid; a full queue refuses it before
	/// anything is paid, and lacking ingredients are offered in the need-item window.
	/// </summary>
	public void StartJob(ItemCraftData _recipe, EntityBase _producer)
	{
		var data = _producer.GetData<ComponentJobQueueData>();
		if (data == null || !data.Settings.GotRecipe(_recipe.Item.id) || Player.Current.level < _recipe.Level)
			return;
		if (data.GetJobs() != null && data.GetJobs().Count > data.GetQueueSlots())
		{
			Debug.LogFormat("Jobs queue for {0} is full!", _producer.EntityData.name);
			return;
		}
		Payment.Pay(_recipe.Components, StatisticTag.CRAFT, () => data.AddJob(_recipe), null, _producer.ViewGameObject);
	}

	/// <summary>
	/// A recipe tapped: its job starts at the window's producer.
	/// </summary>
	public void OnRecipeTap(ItemCraftData _recipe)
	{
		StartJob(_recipe, entity);
	}

	/// <summary>
	/// A recipe's drag begins: its icon follows the pointer, and the producers of this kind show what it asks.
	/// </summary>
	public void OnRecipeDrag(ItemCraftData _recipe, PointerEventData _eventData)
	{
		if (Player.Current.level < _recipe.Level)
			return;
		dragged = _recipe;
		if (dragger == null)
		{
			dragger = Instantiate(draggerPrefab);
			dragger.OnDragEnd += OnDragEnd;
			GameCamera.instance.onTryObjectDrag += TakeDrag;
		}
		dragger.Init(_recipe.Item.id, _eventData);
		UIEventManager.ProducerDragStart(entity);
	}

	/// <summary>
	/// The carried recipe takes the map's drag, so the camera stays.
	/// </summary>
	private void TakeDrag(ref Transform _dragged)
	{
		if (_dragged == null && dragger != null && dragger.IsDrag)
			_dragged = dragger.transform;
	}

	/// <summary>
	/// The recipe dropped: over a producer that has the recipe, its job starts there.
	/// </summary>
	private void OnDragEnd(PointerEventData _eventData)
	{
		UIEventManager.ReciepeDragEnd();
		RaycastHit hit;
		var view = Physics.Raycast(GameCamera.CameraActive.MouseRay(), out hit, 500, LayersManager.clickable)
			? hit.transform.GetComponentInParent<EntityView>() : null;
		if (view != null && view.Entity != null && dragged != null)
			StartJob(dragged, view.Entity);
		dragged = null;
	}

	private void Subscribe()
	{
		queue.OnProduceEnqueue += OnQueueChange;
		queue.OnProduceFinish += OnQueueChange;
		queue.OnQueueUpdate += Refresh;
	}

	private void Unsubscribe()
	{
		if (queue == null)
			return;
		queue.OnProduceEnqueue -= OnQueueChange;
		queue.OnProduceFinish -= OnQueueChange;
		queue.OnQueueUpdate -= Refresh;
	}

	private void OnQueueChange(ComponentJobQueueData _data, EntityJob _job)
	{
		Refresh();
	}

	private void Refresh()
	{
		taskPanel.Init(queue);
		speedUpButton.gameObject.SetActive(queue.GotJob());
	}
}
