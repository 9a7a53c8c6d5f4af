using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;

/// <summary> The delivery board window: the station's orders; a ready order is loaded on the car and sent. </summary>
public class UICarQuests : WindowBase
{
	public EntityDelivery Delivery => Player.Current.Entities.GetEntity(_entity => _entity is EntityDelivery) as EntityDelivery;

	/// <summary> Takes the order's goods, makes it the active order and sends the car; false if the car is out or a good is short. </summary>
	public bool Send(CarQuestInfo _order)
	{
		EntityDelivery delivery = Delivery;
		if (delivery.ActiveCarQuest != null || delivery.NextArriveTime > 0 || !_order.IsReady())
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
