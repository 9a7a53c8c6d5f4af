/*
 * Runs a delivery station: a board of car orders sized by player level, a car that is sent out on
 * a timed job, and a reward paid when the car comes back while an order is active. Orders come
 * from GenerateCarQuestInfo, which wraps a generated citizen quest and may replace it with a
 * special order for the player's most stocked item. StartQuest queues a cooldown job and sends the
 * Vehicle. When the job finishes, the car is summoned and Return lets a tap collect the reward
 * through TakeCarReward. Deleted orders stay on the board with their deletion time, and events
 * tell views when the board or the ready count changes.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(ComponentJobQueueData))]
[RequireComponent(typeof(ComponentMapObjectData))]
public class EntityDelivery : EntityBase {

    [Tooltip("Генератор машинки")] [Id(typeof(TaskDatabase))] [SerializeField]
    private int            carGenerator = 1;

    /// <summary>
    /// Время остывания после отправления
    /// </summary>
    [ExpressionArgument("L", 0, "Уровень игрока")] [SerializeField]
    private Expression cooldown = new Expression("L * 10");

    /// <summary>
    /// Количество заказов, доступных на доске
    /// </summary>
    [Tooltip("Количество заказов, доступных на доске")] [ExpressionArgument("L", 1, "Уровень игрока")] [SerializeField]
    private Expression taskCount = new Expression("min(9, 2 + L * 0.25)");

    /// <summary>
    /// Backing list for CarQuests, holding deleted orders as well as live ones, which Serialize
    /// splits apart again.
    /// </summary>
    private List<CarQuestInfo> carQuests = new List<CarQuestInfo>();

    public bool IsUnlocked {
        // For example, Level 5 unlocks the station at player level 5 and above.
        get { return (Player.level >= Level); }
    }

    /// <summary>
    /// Уровень, необходимый для разблокирования автостанции
    /// </summary>
    [Tooltip("Уровень, необходимый для разблокирования автостанции")] public int Level;

    public Vehicle Vehicle { get; set; }

    public event Action OnBeforeTakeReward;
    public event Action OnTakeReward;
    public event Action<int> OnOrderCountChange;
    public event Action OnOrdersChanged;

    public CarQuestInfo ActiveCarQuest { get; set; }

    //действительно удалён
    //В открытом списке квестов отображать такие (к примеру: 1 и 2 активных, 3 удален), с соответствующими таймерами для каждого
    public Dictionary<CarQuestInfo, long> DeletedCarQuestsManager = new Dictionary<CarQuestInfo, long>();

    public void QuestDelete(CarQuestInfo _quest) {
        // Dictionary.Add throws if the same order is deleted twice before QuestDeletionRemove. The
        // stored value is the deletion time from Clocks.time.
        DeletedCarQuestsManager.Add(_quest, Clocks.time);
        OnOrdersChanged.Execute();
    }

    public long GetQuestDeletionTime(CarQuestInfo _quest) {
        // Returns -1 for an order that is not deleted, and EntityDeliveryView treats any value
        // above zero as deleted.
        return DeletedCarQuestsManager.GetOrDefault(_quest, -1L);
    }

    public void QuestDeletionSpeedup(CarQuestInfo _quest) {
        // Moving the stored time back by NewCarQuestTime makes the deletion that much older, so
        // 1000 becomes 940 with the default of 60. Orders that are not deleted are ignored.
        if (DeletedCarQuestsManager.ContainsKey(_quest))
            DeletedCarQuestsManager[_quest] -= NewCarQuestTime;
    }

    public void QuestDeletionRemove(CarQuestInfo _quest) {
        DeletedCarQuestsManager.Remove(_quest);
        OnOrdersChanged.Execute();
    }

    [Tooltip("Количество наименований квестов (quest_name#i#)")] public int DeliveryQuestNamesCount;

    public List<string> EnabledNames { get; set; }

    [SerializeField] [Tooltip("Настройки специальных квестов доставки")]
    private List<SpecialCarQuest> specialCarQuests = new List<SpecialCarQuest>();

    [Tooltip("Время генерации нового квеста в секундах")]
    public long NewCarQuestTime = 60L;

    [Serializable]
    private class SpecialCarQuest {
        [Tooltip("Минимальное количество целевой сущности")]
        public int GoalItemMinCount;
        [Tooltip("Максимальное количество целевой сущности")]
        public int GoalItemMaxCount;

        [Tooltip("Минимальное количество сущностей, которые точно есть на складе")]
        public int StorageItemMinTypeCount;
        [Tooltip("Максимальное количество сущностей, которые точно есть на складе")]
        public int StorageItemMaxTypeCount;

        [Tooltip("Минимальное количество прочих сущностей")]
        public int OtherItemMinTypeCount;
        [Tooltip("Максимальное количество прочих сущностей")]
        public int OtherItemMaxCount;
    }

    #region API

    public int Cooldown {
        // Evaluated with L set to the current player level, so the default expression gives 50 at
        // level 5.
        get { return cooldown.EvaluateToInt(new Expression.Arg("L", Player.level)); }
    }

    public virtual int TaskCount {
        // With the default min(9, 2 + L * 0.25), level 8 gives 4 orders, and the cap of 9 is
        // reached at level 28.
        get { return taskCount.EvaluateToInt(new Expression.Arg("L", Player.level)); }
    }

    public long NextArriveTime { get; set; }

    public List<CarQuestInfo> CarQuests {
        get {
            // An empty list is rebuilt on first read. If the station is locked, RefreshCarQuests
            // does nothing and the list comes back empty.
            if (carQuests.Count < 1)
                RefreshCarQuests();
            return carQuests;
        }
        set { carQuests = value; }
    }

    [SerializeField] [Tooltip("Количество айтемов, вызывающее генерацию специальных квестов")]
    private int minOverflowCount = 10;

    private void OnLevelUp(Player obj) {
        if (!IsUnlocked)
            return;

        // Only the missing orders are appended, without regenerating the existing ones; going from
        // 3 to 4 orders adds one. The board never shrinks here.
        if (TaskCount > carQuests.Count) {
            for (int i = carQuests.Count; i < TaskCount; i++) {
                carQuests.Add(GenerateCarQuestInfo());
            }
            OnOrdersChanged.Execute();
        }
        CheckQuestReady();
    }

    private void OnItemsUpdated(int _pId, int _pCount, StatisticTag _statisticTag) {
        CheckQuestReady();
    }

    protected override void Init() {
        base.Init();

        // The name pool is built only when Player.Quests exists, holding quest_name1 up to
        // quest_nameN for N = DeliveryQuestNamesCount.
        if (Player.Quests != null) {
            EnabledNames = new List<string>();
            for (int i = 1; i <= DeliveryQuestNamesCount; i++)
                EnabledNames.Add("quest_name" + i);
        }

        Player.OnLevelUp += OnLevelUp;
        // jobs must be set here before OnViewEnable, OnViewDisable, StartQuest or OnTap use it.
        jobs = GetData<ComponentJobQueueData>();
        var mapData = this.GetData<ComponentMapObjectData>();
        mapData.OnSelectFirst += OnTap;
        mapData.IsDraggable = false;
    }

    public override void Destroy(bool _isClearing = false, bool _removeViewObject = true) {
        base.Destroy(_isClearing, _removeViewObject);
        Player.OnLevelUp -= OnLevelUp;
    }

    protected override void OnViewEnable() {
        if (Player.Quests != null) {
            Player.Items.ItemsUpdatedEvent += OnItemsUpdated;
        }
        Vehicle = this.GetViewComponentInChildren<Vehicle>();
        if (!IsUnlocked)
            return;

        // With no job, or a current job whose Timer is below 3, the car is placed at its end
        // position and Return runs at once. Otherwise the station waits for the job to finish.
        if (!jobs.GotJob() || jobs.GetCurrentJob().Timer < 3) {
            Vehicle.MoveToEndPosition();
            Return();
        }
        else {
            jobs.OnProduceFinish += OnJobFinish;
        }
        CheckQuestReady();
    }

    protected override void OnViewDisable() {
        if (Player.Quests != null) {
            Player.Items.ItemsUpdatedEvent -= OnItemsUpdated;
        }
        jobs.OnProduceFinish -= OnJobFinish;
    }

    public void SpeedUp(Vehicle.EventHandler onReturn = null) {
        // The reward stays locked and NextArriveTime is -1 until Return sets them again, while
        // DoCurrentJob finishes the cooldown job at once.
        CanTakeReward = false;
        NextArriveTime = -1L;
        jobs.DoCurrentJob();
        if (Vehicle != null)
            Vehicle.SpeedUp(onReturn);
    }

    public Action OnReturn;

    public void Return() {
        // A NextArriveTime of 0 lets StartQuest send the car again, and CanTakeReward is true only
        // while an order is active.
        NextArriveTime = 0L;
        CanTakeReward = ActiveCarQuest != null;
        if (OnReturn != null)
            OnReturn();

        // StartQuest subscribes OnJobFinish on every send, so removing it here keeps handlers from
        // piling up across trips.
        jobs.OnProduceFinish -= OnJobFinish;

        // The camera focus on the car is queued only once, after ForceStart has set isFirstQuest.
        if (CanTakeReward && isFirstQuest) {
            GUIManager.Instance.CallInQueue(() => { GameCamera.instance.ShowObject(Vehicle.transform); });
            isFirstQuest = false;
        }
    }

    //взаимодействие с 3Dшным объектом машиной
    public bool OnTap(bool isCurrent) {
        // Returns false after paying a reward, and true when the order or progress window opens.
        if (isCurrent && Vehicle != null) {
            if (CanTakeReward) {
                TakeCarReward();
                return false;
            }
            else if (jobs.GotJob()) {
                // The car is away: the progress window shows its cooldown.
                WindowBase.Open<UIProgressDelivery>().Open(this);
                return true;
            }
            else {
                // With no reward waiting and no job running, a tap opens the order board.
                GUIManager.Instance.GetWindow<UICarQuests>().Open();
                return true;
            }
        }
        return false;
    }

    public void CheckQuestReady() {
        int readyCount = 0;

        // Reading CarQuests may rebuild an empty list first. A ready order whose Number matches
        // any deleted order's Number is not counted, so three ready orders with one of them
        // deleted give 2.
        foreach (var quest in CarQuests) {
            var isReady = quest.IsReady();
            if (isReady) {
                foreach (var deletedCarQuestInfo in DeletedCarQuestsManager.Keys) {
                    if (deletedCarQuestInfo.Number == quest.Number) {
                        isReady = false;
                        break;
                    }
                }
            }

            if (isReady)
                readyCount++;
        }
        OnOrderCountChange.Execute(readyCount);
    }

    public static event Action OnCarQuestDone;

    public void TakeCarReward() {
        if (ActiveCarQuest != null) {
            OnCarQuestDone.Execute();
            if (ActiveCarQuest.quest != null)
                Player.CitizenQuests.complete(ActiveCarQuest.quest);
            // OnBeforeTakeReward must come before AddItems so DeliveryCar can buffer the item
            // effects, and OnTakeReward comes after the loop so it receives all of them.
            OnBeforeTakeReward.Execute();
            foreach (var task in ActiveCarQuest.tasks) {
                Player.Items.AddItems(task.RewardItems, ViewGameObject, StatisticTag.DELIVERY_REWARD);
            }

            OnTakeReward.Execute();
            // The order's name goes back into the pool so GenerateCarQuestInfo can pick it again.
            EnabledNames.Add(ActiveCarQuest.Name);
            ActiveCarQuest = null;
            CanTakeReward = false;
            // A new order takes the paid one's place on the board.
            Player.Quests.EndCarQuest();
        }
    }

    public void StartQuest() {
        // Any positive NextArriveTime blocks a send. The 0 set by Return and the -1 set by SpeedUp
        // or ForceStart both allow one.
        if (NextArriveTime > 0)
            return;

        jobs.AddJob(Cooldown);
        jobs.OnProduceFinish += OnJobFinish;
        Vehicle.Send(Return);
        // For example, a Cooldown of 50 and a ReturnTime of 10 give 60.
        NextArriveTime = Cooldown + Vehicle.ReturnTime;
    }

    private void OnJobFinish(ComponentJobQueueData componentJob, EntityJob job) {
        // The car is summoned only while the station is unlocked and the view has a Vehicle.
        if (Vehicle != null && IsUnlocked)
            Vehicle.Summon(Return);
    }

    public bool CanTakeReward { get; set; }

    private ComponentJobQueueData jobs;
    private bool isFirstQuest;

    public void ForceStart(Vehicle.EventHandler onComplete) {
        // isFirstQuest makes the next Return that finds an active order focus the camera on the
        // car. An available car runs the callback at once; otherwise the car is summoned with 5 as
        // the second argument.
        isFirstQuest = true;
        CanTakeReward = false;
        NextArriveTime = -1L;
        if (Vehicle.available)
            onComplete();
        else
            Vehicle.Summon(onComplete, 5);
    }

    public void RefreshCarQuests() {
        if (!IsUnlocked)
            return;

        // Deleted orders are put back first so they stay on the board with their timers. New
        // orders then fill up to TaskCount with the overflow check on, so a TaskCount of 4 with
        // one deleted order adds 3.
        carQuests.Clear();

        var i = 0;
        foreach (var item in DeletedCarQuestsManager) {
            carQuests.Add(item.Key);
            i++;
        }

        for (int c = i; c < TaskCount; c++) {
            carQuests.Add(GenerateCarQuestInfo(true));
        }
        OnOrdersChanged.Execute();
    }

    public CarQuestInfo GetSpecialQuest() {
        // Returns the first special order on the board, or null if there is none.
        foreach (var carQuest in carQuests) {
            if (carQuest.IsSpecialQuest)
                return carQuest;
        }
        return null;
    }

    public CarQuestInfo GenerateCarQuestInfo(bool checkOverflow = false) {
        // The generated citizen quest supplies the goal items, and every task gets that quest's
        // whole reward list.
        var quest = Player.Current.CitizenQuests.GenerateQuest(TaskDatabase.instance[carGenerator]);

        var result = new CarQuestInfo();
        result.quest = quest;
        result.tasks = new OtherQuestTask[quest.tasks.Count];
        for (int i = 0; i < quest.tasks.Count; i++) {
            result.tasks[i] = new OtherQuestTask(result, quest.tasks[i].Item, _QuestHelper.ToItems(quest.rewards));
        }

        var items = new List<int>(Player.Quests.QuestItemList());
        // Premade quests, and calls without checkOverflow, keep the citizen quest as it is.
        if (quest.complex != QuestComplexity.Premade && checkOverflow) {
            // maxItemCount holds the largest count seen so far. The overflow item is the most
            // stocked item with at least minOverflowCount, and the first one wins a tie.
            var overflowItem = 0;
            var maxItemCount = 0;
            foreach (var itemID in items) {
                int count = Player.Current.Items.ItemCount(itemID);
                if (count >= minOverflowCount) {
                    if (count > maxItemCount) {
                        overflowItem = itemID;
                        maxItemCount = count;
                    }
                }
            }

            var specialQuest = GetSpecialQuest();

            // A special order is made only when an overflow item exists and the board has no live
            // special order: none at all, one that is deleted, or one that is the active order. If
            // specialCarQuests is empty, the citizen quest is kept.
            if (overflowItem != 0 && (specialQuest == null || DeletedCarQuestsManager.ContainsKey(specialQuest) || specialQuest == ActiveCarQuest)) {
                if (specialCarQuests.Count != 0) {
                    var curSpecQuest = specialCarQuests[Random.Range(0, specialCarQuests.Count)];
                    // UnityEngine's integer Random.Range excludes its upper bound, so the +1 makes
                    // the configured maximums inclusive.
                    var typesCount = Random.Range(curSpecQuest.StorageItemMinTypeCount, curSpecQuest.StorageItemMaxTypeCount + 1);
                    var otherItemsCount = Random.Range(curSpecQuest.OtherItemMinTypeCount, curSpecQuest.OtherItemMaxCount + 1);
                    // The order has one goal task, then typesCount storage tasks, then the rest,
                    // capped by the number of quest items. With 2 storage and 3 other types this
                    // gives 6 tasks, unless fewer items are listed.
                    var count = Math.Min(1 + typesCount + otherItemsCount, items.Count);
                    var tasks = new OtherQuestTask[count];

                    result = new CarQuestInfo();
                    result.IsSpecialQuest = true;
                    for (var taskIndex = 0; taskIndex < tasks.Length; taskIndex++) {
                        int id = 0;
                        int amount = 0;
                        if (taskIndex == 0) {
                            id = overflowItem;
                            // The first task asks for the overflow item, in the configured goal
                            // range.
                            amount = Random.Range(curSpecQuest.GoalItemMinCount, curSpecQuest.GoalItemMaxCount + 1);
                        }
                        else if (taskIndex > 0 && taskIndex < 1 + typesCount) {
                            // A storage task takes the first listed item the player still has and
                            // asks for 1 up to min(count, 4); with 2 in stock, Range(1, 3) gives 1
                            // or 2.
                            foreach (var itemId in items) {
                                if (Player.Current.Items.ItemCount(itemId) > 0) {
                                    id = itemId;
                                    amount = Random.Range(1, Math.Min(Player.Current.Items.ItemCount(itemId) + 1, 5));
                                    break;
                                }
                            }
                        }

                        // Other tasks, and storage tasks when nothing listed is in stock, take a
                        // random listed item with an amount from 1 to 4.
                        if (id == 0) {
                            id = items[Random.Range(0, items.Count)];
                            amount = Random.Range(1, 5);
                        }

                        var item = new Item(id, amount);

                        // Rewards are coins at BasicPrice per unit and experience at ExpOnUse per
                        // unit, with ExpOnUse cast to int before multiplying.
                        var rewards = new[] {
                                                new Item(Player.Current.Items.Coins.id, item.Data.BasicPrice * amount),
                                                new Item(Player.Current.Items.Experience.id, (int)item.Data.ExpOnUse * amount)
                                            };
                        tasks[taskIndex] = new OtherQuestTask(null, item, rewards);

                        // Removing the id keeps it out of the later tasks of this order, so the
                        // next storage task finds the next stocked item.
                        items.Remove(id);
                    }
                    result.tasks = tasks;
                }
            }
        }

        if (result != null) {
            // The name pool is read from the player's EntityDelivery, and no order is returned if
            // none is found.
            EntityDelivery entityDelivery = Player.Entities.GetEntity<EntityDelivery>();
            if (entityDelivery == null)
                return null;

            // A random unused name is taken and removed from the pool. Once the pool is empty,
            // names are drawn from 1 to DeliveryQuestNamesCount and may repeat.
            if (entityDelivery.EnabledNames.Count > 0) {
                int randomIndex = Random.Range(0, entityDelivery.EnabledNames.Count);
                result.Name = entityDelivery.EnabledNames[randomIndex];
                entityDelivery.EnabledNames.Remove(result.Name);
            }
            else {
                int randomIndex = Random.Range(1, entityDelivery.DeliveryQuestNamesCount + 1);
                result.Name = "quest_name" + randomIndex;
            }
        }
        return result;
    }

    public override JsonObject Serialize() {
        var result = base.Serialize();
        // Saved keys are carqst for the active order, delquests for deleted orders with their
        // qtime, t for NextArriveTime and carquest for the live board.
        if (ActiveCarQuest != null)
            result["carqst"] = ActiveCarQuest.Serialize();

        var deletedQuests = new JsonArray();
        foreach (var deletedQuest in DeletedCarQuestsManager) {
            var jobj = new JsonObject();
            jobj.Add("qtime", deletedQuest.Value);
            jobj.Add("delq", deletedQuest.Key.Serialize());
            deletedQuests.Add(jobj);
        }

        result.Add("delquests", deletedQuests);
        result.Add("t", NextArriveTime);


        var quests = new JsonArray();
        foreach (var item in CarQuests) {
            // Deleted orders are written only under delquests, and skipping them here keeps
            // Deserialize from adding them twice.
            if (!DeletedCarQuestsManager.ContainsKey(item)) {
                var jobj = new JsonObject();
                jobj.Add("carq", item.Serialize());
                quests.Add(jobj);
            }
        }
        result.Add("carquest", quests);

        return result;
    }

    public override void Deserialize(JsonObject _data) {
        if (_data.Get<JsonObject>("carqst") != null) {
            ActiveCarQuest = new CarQuestInfo();
            ActiveCarQuest.Deserialize(_data.Get<JsonObject>("carqst"), Player);
            // Restoring an active order clears the board before the saved orders are appended.
            carQuests.Clear();
        }

        DeletedCarQuestsManager.Clear();
        JsonArray deletedQuests = _data.Get<JsonArray>("delquests");
        if (deletedQuests != null) {
            // Deleted orders are read from the end of the array backwards and are appended before
            // the live orders.
            for (int i = deletedQuests.Count - 1; i >= 0; i--) {
                var jobj = (JsonObject)deletedQuests[i];
                var quest = new CarQuestInfo();
                quest.Deserialize(jobj.Get<JsonObject>("delq"), Player);

                DeletedCarQuestsManager.Add(quest, jobj.Get<long>("qtime"));
                carQuests.Add(quest);
            }
        }
        NextArriveTime = _data.Get<long>("t");

        var quests = _data.Get<JsonArray>("carquest");
        if (quests != null) {
            for (var i = 0; i < quests.Count; i++) {
                var jobj = (JsonObject)quests[i];
                var quest = new CarQuestInfo();
                quest.Deserialize(jobj.Get<JsonObject>("carq"), Player);
                carQuests.Add(quest);
            }
        }

        // Base data is applied after this class's own fields.
        base.Deserialize(_data);
    }

    #endregion
}
