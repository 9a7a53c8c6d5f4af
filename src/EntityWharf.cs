using Mimenia.SDK;
using Mimenia.SDK.Tools;

/// <summary>
/// The wharf of the tourist ship: a tap repairs the ship (for its items), sends the docked ship, or tells when it comes back.
/// </summary>
public class EntityWharf : EntityStatic
{
	protected override void Init()
	{
		base.Init();
		if (Map != null)
		{
			Map.OnSelectFirst += OnTap;
		}
	}

	private bool OnTap(bool _isMine)
	{
		if (!_isMine)
		{
			return false;
		}
		CBQuestManager quests = Player.Quests;
		if (!quests.ShipIsRepaired)
		{
			UIRepairShip.Show(quests.ShipRepairItems, () => quests.TryRepairShip());
		}
		else if (quests.currentShipTimer > 0)
		{
			SoaringText.instance.Init(Clocks.SecToTime((int)(quests.currentShipTimer + quests.ShipWaitTime - Clocks.time)));
		}
		else
		{
			quests.SendShip();
		}
		return true;
	}
}
