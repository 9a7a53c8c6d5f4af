using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;

/// <summary>
/// The town's own quests of one player: whether the festival (paid with FestivalRepairItems), the ship and the
/// train are repaired, and the festival that runs for festivalTime seconds, multiplying the drops by festivalMultiplier while it runs.
/// The delivery station's repair is kept here too, and its car orders are read through here from the station's entity.
/// It also keeps where the story quests (QuestActionsOrder) stand: a quest is given at its level, and its state is saved under its id.
/// </summary>
public class CBQuestManager : PlayerStored
{
	public const string NameShort = "qs";
	public const string NameFull = "Quests";

	public static event Action OnFestivalStart;
	public static event Action OnFestivalEnd;
	public static event Action OnFestivalRepaired;
	public static event Action OnShipRepaired;
	public static event Action OnTrainRepaired;

	/// <summary>
	/// Raised when a step of a story quest makes progress or completes.
	/// </summary>
	public static Action<QuestActions, QuestLogic> OnQuestUpdateProgress;

	/// <summary>
	/// The multiplier of the festival that runs now; 1 while none runs.
	/// </summary>
	public static float currentFestivalMultiplier = 1f;

	[Tooltip("How long a festival lasts, seconds")]
	public int festivalTime = 3600;

	[Tooltip("How much longer a festival lasts when sped up, seconds")]
	public int addedFestivalTime = 1800;

	[Tooltip("What speeding up a festival costs, gems")]
	public int FestivalSpeedUp = 10;

	[Tooltip("Drops are multiplied by it while the festival runs")]
	public float festivalMultiplier = 2f;

	[Tooltip("What repairing the festival costs")]
	public List<Item> FestivalRepairItems = new List<Item>();

	[Tooltip("What starting a festival asks for, one task each")]
	public List<Item> FestivalItems = new List<Item>();

	private OtherQuestInfo festivalQuest;

	/// <summary> The tasks of the next festival, made from FestivalItems; each is loaded by the player before the festival starts. </summary>
	public OtherQuestInfo FestivalQuest
	{
		get
		{
			if (festivalQuest == null)
			{
				festivalQuest = new OtherQuestInfo();
				festivalQuest.tasks = FestivalItems.ConvertAll(i => new OtherQuestTask(festivalQuest, new Item(i.id, (int)i.Count), new Item[0])).ToArray();
			}
			return festivalQuest;
		}
	}

	/// <summary> Task list 0 is the festival's, 3 the train's: true when it asks for anything. No other list is kept here. </summary>
	public bool CheckTaskList(int _index)
	{
		if (_index == 3)
		{
			EntityTrain train = Player.Entities.GetEntity<EntityTrain>();
			return train != null && train.RequestGenerator != null && train.RequestGenerator.Requests.Count > 0;
		}
		return _index == 0 && FestivalQuest.tasks.Length > 0;
	}

	[Tooltip("The level from which the railway can be repaired")]
	public int TrainLevel = 1;

	[Tooltip("What repairing the railway costs")]
	public List<Item> TrainRepairItems = new List<Item>();

	[Tooltip("What repairing the ship costs")]
	public List<Item> ShipRepairItems = new List<Item>();

	/// <summary> The train has left with its wagons. </summary>
	public event Action OnTrainReturn;
	/// <summary> The train's rewards changed (new orders). </summary>
	public event Action OnTrainReward;
	/// <summary> The train's orders changed (new, loaded or paid). </summary>
	public event Action OnTrainTask;

	private EntityTrain watchedTrain;

	/// <summary> Seconds until the train that is away arrives; 0 while it is not away. </summary>
	public int currentTrainTimer
	{
		get
		{
			EntityTrain train = Player.Entities.GetEntity<EntityTrain>();
			return train != null ? train.SecondsTillArrival : 0;
		}
	}

	/// <summary> The train's wagon orders as tasks: each asks for its goods and gives its rewards; a loaded one is done. </summary>
	public OtherQuestInfo TrainQuest
	{
		get
		{
			var quest = new OtherQuestInfo();
			EntityTrain train = Player.Entities.GetEntity<EntityTrain>();
			var tasks = new List<OtherQuestTask>();
			foreach (EntityRailway.Request request in train != null ? train.Requests : new EntityRailway.Request[0])
			{
				if (request == null || request.BaseQuest == null || request.BaseQuest.tasks.Count == 0)
					continue;
				var task = new OtherQuestTask(quest, request.BaseQuest.tasks[0].Item, new List<Item>(request.Rewards).ToArray());
				if (request.IsComplete)
					task.SetQuestTaskDone();
				tasks.Add(task);
			}
			quest.tasks = tasks.ToArray();
			return quest;
		}
	}

	/// <summary> What the quest's tasks give when all are done, like items summed. </summary>
	public List<Item> ProbableReward(OtherQuestInfo _quest)
	{
		var rewards = new List<Item>();
		foreach (OtherQuestTask task in _quest.tasks)
			foreach (Item item in task.RewardItems)
				PlayerItems.AddItemsToListWithoutDuplicates(item, rewards);
		return rewards;
	}

	/// <summary>
	/// Repairs the railway: pays TrainRepairItems unless _free (TryPay); false while it is not repaired.
	/// </summary>
	public bool TryRepairTrain(bool _free)
	{
		if (!_free)
			return TryPay(TrainRepairItems, StatisticTag.BUILDING, () => TryRepairTrain(true));
		TrainIsRepaired = true;
		EntityRailway railway = Player.Entities.GetEntity<EntityRailway>();
		if (railway != null)
			railway.IsRepaired = true;
		OnTrainRepaired.Execute();
		return true;
	}

	/// <summary> Pays ShipRepairItems unless _free (TryPay) and repairs the ship; false while it is not repaired. </summary>
	public bool TryRepairShip(bool _free = false)
	{
		if (!_free)
			return TryPay(ShipRepairItems, StatisticTag.boat, () => TryRepairShip(true));
		ShipIsRepaired = true;
		OnShipRepaired.Execute();
		// The repaired ship comes to the wharf.
		if (Steamship.instance != null)
			Steamship.instance.SummonShip();
		return true;
	}

	/// <summary>
	/// Takes all the items, then repairs by _repair; what the player lacks is offered for gems first, as for the
	/// upgrades (declined, nothing is taken). True when it is repaired at once.
	/// </summary>
	private bool TryPay(List<Item> _items, StatisticTag _tag, Func<bool> _repair)
	{
		bool repaired = false;
		Payment.Pay(_items, _tag, () => repaired = _repair());
		return repaired;
	}

	private void WatchTrain()
	{
		EntityTrain train = Player.Entities.GetEntity<EntityTrain>();
		if (train == watchedTrain)
			return;
		if (watchedTrain != null)
		{
			watchedTrain.OnSend -= TrainSent;
			watchedTrain.OnGenerate -= TrainGenerated;
			watchedTrain.OnCollectReward -= TrainTask;
		}
		watchedTrain = train;
		if (train != null)
		{
			train.OnSend += TrainSent;
			train.OnGenerate += TrainGenerated;
			train.OnCollectReward += TrainTask;
		}
	}

	private void TrainSent() { OnTrainReturn.Execute(); }
	private void TrainTask() { OnTrainTask.Execute(); }
	private void TrainGenerated()
	{
		OnTrainReward.Execute();
		OnTrainTask.Execute();
	}

	public bool FestivalIsRepaired { get; private set; }

	public bool ShipIsRepaired { get; private set; }

	public bool TrainIsRepaired { get; private set; }

	private long festivalEnd;

	/// <summary> Tourists that the ship brings on each trip. </summary>
	public int currentShipCapacity = 5;

	/// <summary> Seconds that the ship is away after it sails. </summary>
	public int ShipWaitTime = 600;

	/// <summary> When the ship last sailed (Clocks time). </summary>
	public long currentShipTimer { get; private set; }

	/// <summary> One coin per sale to the ship's tourists, paid out at the wharf. </summary>
	public Item ShipRewardItem = new Item(0, 0);

	[Tooltip("What one upgrade of the hotel costs; each gives the ship one tourist more")]
	public List<Item> HotelUpgradeItems = new List<Item>();

	private bool shipComing;

	/// <summary> Upgrades of the hotel so far. </summary>
	public int HotelLevel { get; private set; }

	/// <summary> Every tourist is back on board (or a docked, repaired ship is sent from the wharf): the ship sails now. </summary>
	public void SendShip()
	{
		if (!ShipIsRepaired || currentShipTimer > 0)
			return;
		currentShipTimer = Clocks.time;
		if (Steamship.instance != null)
			Steamship.instance.SendShip();
	}

	/// <summary> The ship is back from its trip: it lands a new group of tourists. </summary>
	public void ShipReturn()
	{
		currentShipTimer = 0;
		TouristSpawner.Instance.SpawnTourist();
		if (Wharf.Instance != null)
			Wharf.Instance.ShowBubble();
	}

	[Tooltip("What one upgrade of the tourist shop costs")]
	public List<Item> TouristShopUpgradeItems = new List<Item>();

	/// <summary> Coins paid for each sale to the ship's tourists. </summary>
	public int ShipCoinsPerSale = 1;

	/// <summary> Experience given for each sale to the ship's tourists. </summary>
	public int ShipExpPerSale;

	/// <summary> Pays the sales to the ship's tourists (ShipRewardItem counts them) in coins and experience. </summary>
	public void CollectShipReward()
	{
		if (ShipRewardItem.Count <= 0)
			return;
		Player.Items.AddItem(new Item(ItemDatabase.instance.basicCurrencyId, (int)ShipRewardItem.Count * ShipCoinsPerSale), null, StatisticTag.boat);
		if (ShipExpPerSale > 0)
			Player.Items.AddItem(new Item(ItemDatabase.instance.expId, (int)ShipRewardItem.Count * ShipExpPerSale), null, StatisticTag.boat);
		ShipRewardItem.Count = 0;
	}

	/// <summary> Pays TouristShopUpgradeItems (offering the shortage for gems), then upgrades what _upgrade changes. </summary>
	public void UpgradeTouristShop(Action _upgrade)
	{
		Payment.Pay(TouristShopUpgradeItems, StatisticTag.boat, () => _upgrade());
	}

	/// <summary> Pays HotelUpgradeItems (offering the shortage for gems) and upgrades the hotel: the ship brings one tourist more. </summary>
	public void UpgradeHotel()
	{
		Payment.Pay(HotelUpgradeItems, StatisticTag.BUILDING, () =>
		{
			HotelLevel++;
			currentShipCapacity++;
		});
	}

	/// <summary> Pays _items (offering the shortage for gems) and raises the ship's capacity by one tourist. </summary>
	public void UpgradeShip(IList<Item> _items)
	{
		Payment.Pay(_items, StatisticTag.boat, () => currentShipCapacity++);
	}

	[Tooltip("What repairing the delivery station costs")]
	public List<Item> DeliveryRepairItems = new List<Item>();

	public bool DeliveryRepaired { get; private set; }

	/// <summary>
	/// Pays DeliveryRepairItems (nothing when _free) and repairs the delivery station; false (nothing paid) if the
	/// player lacks any of them.
	/// </summary>
	public bool TryRepairDelivery(bool _free)
	{
		if (!_free)
		{
			foreach (Item item in DeliveryRepairItems)
			{
				if (!Player.Items.CanRemoveItem(item))
					return false;
			}
			foreach (Item item in DeliveryRepairItems)
				Player.Items.RemoveItem(item, null, StatisticTag.QUEST_STATION);
		}
		DeliveryRepaired = true;
		return true;
	}

	/// <summary>
	/// The delivery station of the town: the car orders below are its own, under the names that DeliveryStation uses.
	/// </summary>
	private EntityDelivery Delivery
	{
		get { return Player.Entities.GetEntity<EntityDelivery>(); }
	}

	public List<CarQuestInfo> CarQuests
	{
		get { return Delivery.CarQuests; }
		set { Delivery.CarQuests = value; }
	}

	public CarQuestInfo ActiveCarQuest
	{
		get { return Delivery.ActiveCarQuest; }
		set { Delivery.ActiveCarQuest = value; }
	}

	public Dictionary<CarQuestInfo, long> DeletedCarQuestsManager
	{
		get { return Delivery.DeletedCarQuestsManager; }
	}

	public List<string> EnabledNames
	{
		get { return Delivery.EnabledNames; }
		set { Delivery.EnabledNames = value; }
	}

	public int DeliveryQuestNamesCount
	{
		get { return Delivery.DeliveryQuestNamesCount; }
	}

	/// <summary> The orders that the board holds at the player's level. </summary>
	public int MaxCarQuestCount
	{
		get { return Delivery.TaskCount; }
	}

	public int GetCarQuestsCount()
	{
		return Delivery.TaskCount;
	}

	public bool CarUnlocked
	{
		get { return Delivery.IsUnlocked; }
	}

	public int CarUnlockedLevel
	{
		get { return Delivery.Level; }
	}

	/// <summary> Gems that finish the car's trip now. </summary>
	public int DeliverySpeedUpPrice
	{
		get { return GamePricing.SpeedUpPrice(Delivery.GetData<Mimenia.SDK.Entities.ComponentJobQueueData>()); }
	}

	public void RefreshCarQuests()
	{
		Delivery.RefreshCarQuests();
	}

	public CarQuestInfo GenerateCarQuestInfo(bool _checkOverflow)
	{
		return Delivery.GenerateCarQuestInfo(_checkOverflow);
	}

	/// <summary>
	/// The car's order is done and paid: a new order takes its place on the board.
	/// </summary>
	public void EndCarQuest()
	{
		EntityDelivery delivery = Delivery;
		if (delivery.CarQuests.Count < delivery.TaskCount)
			delivery.CarQuests.Add(delivery.GenerateCarQuestInfo(true));
		delivery.CheckQuestReady();
	}

	private JsonObject storyQuests = new JsonObject();

	private void Awake()
	{
		Player.OnAfterLoaded += OnPlayerLoaded;
		Player.OnLevelUp += GiveStoryQuests;
	}

	private void OnDestroy()
	{
		Player.OnAfterLoaded -= OnPlayerLoaded;
		Player.OnLevelUp -= GiveStoryQuests;
		if (Player.IsCurrent())
		{
			QuestActionsOrder.Existing.ForEach(q => q.Stop());
		}
	}

	private void OnPlayerLoaded(Player _player, bool _isFirstLoad)
	{
		if (_player != Player || !Player.IsCurrent())
		{
			return;
		}
		foreach (QuestActionsOrder quest in QuestActionsOrder.Existing)
		{
			quest.Deserialize(storyQuests.Get(quest.OwnerQuest.id, (JsonObject)null));
		}
		WatchTrain();
		GiveStoryQuests(Player);
	}

	/// <summary>
	/// Gives the current player the story quests of its level that it has not got yet.
	/// </summary>
	private void GiveStoryQuests(Player _player)
	{
		if (_player != Player || !Player.IsCurrent())
		{
			return;
		}
		foreach (QuestActionsOrder quest in QuestActionsOrder.Existing.ToArray())
		{
			if (!quest.IsGiven && Player.level >= quest.OwnerQuest.Level)
			{
				quest.Begin();
			}
		}
	}

	/// <summary> Ids of every item that a quest generator may ask for. </summary>
	public List<int> QuestItemList()
	{
		var ids = new List<int>();
		foreach (DatabaseEntry entry in TaskDatabase.instance.entries)
		{
			foreach (Item item in ((TaskData)entry).Requests)
			{
				if (!ids.Contains(item.id))
					ids.Add(item.id);
			}
		}
		return ids;
	}

	public bool IsFestivalActive()
	{
		return festivalEnd > Clocks.time;
	}

	public void StartFestival()
	{
		festivalEnd = Clocks.time + festivalTime;
		festivalQuest = null;
		currentFestivalMultiplier = festivalMultiplier;
		OnFestivalStart.Execute();
	}

	private void Update()
	{
		// The ship's trip is over: it comes back (on its path, where the scene holds the ship) and lands its tourists.
		if (currentShipTimer > 0 && currentShipTimer + ShipWaitTime <= Clocks.time && Player.IsCurrent())
		{
			if (Steamship.instance == null || Steamship.instance.available)
			{
				ShipReturn();
			}
			else if (!shipComing)
			{
				shipComing = true;
				Steamship.instance.SummonShip(() =>
				{
					shipComing = false;
					ShipReturn();
				});
			}
		}
		if (festivalEnd != 0 && !IsFestivalActive() && Player.IsCurrent())
		{
			festivalEnd = 0;
			currentFestivalMultiplier = 1f;
			OnFestivalEnd.Execute();
		}
	}

	/// <summary>
	/// Pays FestivalRepairItems unless _free (TryPay) and repairs the festival; false while it is not repaired.
	/// </summary>
	public bool TryRepairFestival(bool _free = false)
	{
		if (!_free)
		{
			return TryPay(FestivalRepairItems, StatisticTag.Festival, () => TryRepairFestival(true));
		}
		FestivalIsRepaired = true;
		OnFestivalRepaired.Execute();
		return true;
	}

	public override JsonObject Serialize()
	{
		return new JsonObject
		{
			{ "fr", FestivalIsRepaired },
			{ "sr", ShipIsRepaired },
			{ "tr", TrainIsRepaired },
			{ "dr", DeliveryRepaired },
			{ "fe", festivalEnd },
			{ "st", currentShipTimer },
			{ "sc", (int)ShipRewardItem.Count },
			{ "hl", HotelLevel },
			{ "cap", currentShipCapacity },
			{ "wt", ShipWaitTime },
			{ "cs", ShipCoinsPerSale },
			{ "es", ShipExpPerSale },
			{ "fq", SerializeFestivalQuest() },
			{ "sq", SerializeStoryQuests() }
		};
	}

	private JsonArray SerializeFestivalQuest()
	{
		var list = new JsonArray();
		foreach (OtherQuestTask task in FestivalQuest.tasks)
			list.Add(task.Serialize());
		return list;
	}

	private JsonObject SerializeStoryQuests()
	{
		if (!Player.IsCurrent())
		{
			return storyQuests;
		}
		JsonObject data = new JsonObject();
		foreach (QuestActionsOrder quest in QuestActionsOrder.Existing)
		{
			data[quest.OwnerQuest.id] = quest.Serialize();
		}
		return data;
	}

	public override void Deserialize(JsonObject _data)
	{
		_data = _data ?? new JsonObject();
		FestivalIsRepaired = _data.Get("fr", false);
		ShipIsRepaired = _data.Get("sr", false);
		TrainIsRepaired = _data.Get("tr", false);
		DeliveryRepaired = _data.Get("dr", false);
		festivalEnd = _data.Get("fe", 0L);
		currentShipTimer = _data.Get("st", 0L);
		ShipRewardItem = new Item(ItemDatabase.instance.basicCurrencyId, _data.Get("sc", 0));
		HotelLevel = _data.Get("hl", 0);
		currentShipCapacity = _data.Get("cap", currentShipCapacity);
		ShipWaitTime = _data.Get("wt", ShipWaitTime);
		ShipCoinsPerSale = _data.Get("cs", ShipCoinsPerSale);
		ShipExpPerSale = _data.Get("es", ShipExpPerSale);
		storyQuests = _data.Get("sq", new JsonObject());
		festivalQuest = null;
		JsonArray festivalTasks = _data.Get("fq", new JsonArray());
		for (int i = 0; i < festivalTasks.Count && i < FestivalQuest.tasks.Length; i++)
			FestivalQuest.tasks[i].Deserialize((JsonObject)festivalTasks[i]);
		if (Player.IsCurrent())
		{
			currentFestivalMultiplier = IsFestivalActive() ? festivalMultiplier : 1f;
		}
	}
}
