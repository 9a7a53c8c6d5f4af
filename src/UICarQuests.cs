using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The delivery board window: the station's orders (one UIOrderItem each); the order tapped shows its goods, held and
/// needed (one UIOrderTaskItem each), and a ready order is loaded on the car and sent.
/// </summary>
public class UICarQuests : WindowBase
{
	[SerializeField] private GUIList orders;
	[SerializeField] private GUIList tasks;
	[SerializeField] private Button sendButton;

	private CarQuestInfo selected;

	public EntityDelivery Delivery => Player.Current.Entities.GetEntity(_entity => _entity is EntityDelivery) as EntityDelivery;

	protected override void Awake()
	{
		base.Awake();
		sendButton.onClick.AddListener(() => Send(selected));
	}

	public override void OnOpen()
	{
		Select(0);
	}

	/// <summary> Lists the orders and shows the goods of the one at _index. </summary>
	private void Select(int _index)
	{
		var board = Delivery.CarQuests;
		selected = board.Count > _index ? board[_index] : null;
		orders.Clear();
		for (int i = 0; i < board.Count; i++)
		{
			CarQuestInfo order = board[i];
			var rewards = new[]
			{
				new QuestReward { itemID = Player.Current.Items.Coins.id, itemCount = order.GetCoinReward() },
				new QuestReward { itemID = Player.Current.Items.Experience.id, itemCount = order.GetExpReward() }
			};
			((UIOrderItem)orders.getElement(i)).Set(true, Language.Get(order.Name), rewards, Select, order.IsReady());
		}
		tasks.Clear();
		for (int i = 0; selected != null && i < selected.tasks.Length; i++)
		{
			var need = selected.tasks[i].Item;
			((UIOrderTaskItem)tasks.getElement(i)).Set(i, need.id, Player.Current.Items.ItemCount(need.id), (int)need.Count, need.Data.icon);
		}
		sendButton.interactable = selected != null && selected.IsReady();
	}

	/// <summary> Takes the order's goods, makes it the active order and sends the car; false if the car is out or a good is short. </summary>
	public bool Send(CarQuestInfo _order)
	{
		EntityDelivery delivery = Delivery;
		if (_order == null || delivery.ActiveCarQuest != null || delivery.NextArriveTime > 0 || !_order.IsReady())
			return false;
		foreach (OtherQuestTask task in _order.tasks)
			Player.Current.Items.RemoveItem(task.Item, null, StatisticTag.QUEST_STATION);
		delivery.CarQuests.Remove(_order);
		delivery.ActiveCarQuest = _order;
		delivery.StartQuest();
		Close();
		return true;
	}
}
