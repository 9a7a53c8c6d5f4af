/*
 * Runs a delivery station's building and car on the town map. Awake registers the station as
 * Instance, subscribes to item and level-up events, sizes the order-line and mark arrays and
 * refills the enabled quest names, then calls Init. Once the station is repaired, Init spawns the
 * order lines and marks and, for the current player, the car. A run is chained through car.OnStop
 * handlers that each remove themselves: StartQuest and StartCar send the car to InitPosition,
 * OnGetDestination and GetBackCar bring it back, and OnGetBack sets canTakeReward so the next tap
 * calls TakeCarReward. CheckQuestReady redraws the marks and the building animation whenever items
 * change or the quest count grows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ComponentJobQueue))]
public class DeliveryStation : MonoBehaviour, IClickable 
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject orderLinePrefab;
    [SerializeField]
    private GameObject markPrefab;
    [SerializeField]
    public TownUnit car;
    
    /// <summary>
    /// Each array has one slot per quest index up to MaxCarQuestCount. RefreshOrderLines fills them
    /// only after repair, so the slots stay null until then, and the code that indexes them checks
    /// for null.
    /// </summary>
    private GameObject[] OrderLines;
    private GameObject[] Marks;

    private int maxQuestCount;
    
    public Vector3 InitPosition;
    public Vector3 DeliveryPosition;

    /// <summary>
    /// Speed for a normal quest run. SpeedUp uses 20 instead.
    /// </summary>
    private int defaultSpeed = 3;

    /// <summary>
    /// Set when the car returns from a quest (OnGetBack) or when GetBackCar fails. OnTap checks it
    /// right after the unlock check, and TakeCarReward clears it.
    /// </summary>
    private bool canTakeReward;

    /// <summary>
    /// Reading this can regenerate quests: an empty list is replaced with a new one and refilled by
    /// RefreshCarQuests before it is returned.
    /// </summary>
    public List<CarQuestInfo> CarQuests
    {
        get
        {
            if (Player.Current.Quests.CarQuests.Count < 1)
            {
                Player.Current.Quests.CarQuests = new List<CarQuestInfo>();
                Player.Current.Quests.RefreshCarQuests();
            }

            return Player.Current.Quests.CarQuests;
        }
    }

    #region Unity Methods

    public void Awake()
    {
        Instance = this;

        EntityView view = transform.GetComponent<EntityView>();

        if (view != null)
        {
            deliveryEntity = view.Entity;
        }

        Player.Current.Items.ItemsUpdatedEvent += OnItemsUpdated;
        Player.OnLevelUp += OnLevelUp;

        // The arrays are sized once from this value, but RefreshOrderLines reads MaxCarQuestCount
        // again when it loops.
        maxQuestCount = Player.Current.Quests.MaxCarQuestCount;
        OrderLines = new GameObject[maxQuestCount];
        Marks = new GameObject[maxQuestCount];

        // Refilled on every Awake with names 1 to N; a count of 3 gives quest_name1, quest_name2
        // and quest_name3. TakeCarReward puts a finished quest's name back into this pool.
        Player.Current.Quests.EnabledNames = new List<string>();

        for (int i = 1; i <= Player.Current.Quests.DeliveryQuestNamesCount; i++)
        {
            Player.Current.Quests.EnabledNames.Add("quest_name" + i);
        }
        
        // Passing false places the car straight at DeliveryPosition instead of driving it in.
        Init(false);
        
    }

    private void OnLevelUp(Player player)
    {
        UpdateQuestCount();
    }

    private void OnItemsUpdated(int pId, int pCount, StatisticTag _statisticTag)
    {
        // Marks are redrawn only in the player's own town, not while another player's town is
        // viewed.
        if (Player.Active.IsCurrent())
        {
            CheckQuestReady();
        }
    }

    #endregion
    ComponentJobQueueData jobs;
    EntityBase deliveryEntity;
    public static DeliveryStation Instance;

    /// <summary>
    /// Crossfading with time 0 jumps straight to the broken ("sloman") or working ("off") state.
    /// The jobs field is set only when the station is repaired, and OnTap, StartQuest and
    /// GetBackCar read it.
    /// </summary>
    public void Init(bool first = false)
    {
        bool repaired = Player.Current.Quests.DeliveryRepaired;
        animator.CrossFade(repaired ? "off" : "sloman", 0f);

        if (repaired)
        {
            RefreshOrderLines();

            if (Player.Active.IsCurrent())
            {
                // Order lines are built for any town shown, but the car is spawned only for the
                // current player.
                StartCoroutine(InitCar(first));
            }

            jobs = deliveryEntity.GetData<ComponentJobQueueData>();
        }
    }

    private void RefreshOrderLines()
    {
        for (int i = 0; i < Player.Current.Quests.MaxCarQuestCount; i++)
        {
            OrderLines[i] = Instantiate(orderLinePrefab);
            OrderLines[i].transform.SetParent(GetComponent<MapObject>().ScalingRoot.transform, false);

            // Each line is offset from the prefab's position by (0.085, -0.242, 0.075) per index,
            // so i = 2 gives (+0.17, -0.484, +0.15).
            OrderLines[i].transform.position = new Vector3(orderLinePrefab.transform.position.x + 0.085f * i,
                orderLinePrefab.transform.position.y - 0.242f * i, orderLinePrefab.transform.position.z + 0.075f * i);

            Marks[i] = Instantiate(markPrefab);
            Marks[i].transform.SetParent(GetComponent<MapObject>().ScalingRoot.transform, false);

            Marks[i].transform.position = new Vector3(markPrefab.transform.position.x + 0.085f * i,
                markPrefab.transform.position.y - 0.242f * i, markPrefab.transform.position.z + 0.075f * i);

            // Marks start hidden; CheckQuestReady shows the ones for ready quests.
            Marks[i].SetActive(false);

            // Only the first GetCarQuestsCount lines are switched on here.
            if (i < Player.Current.Quests.GetCarQuestsCount())
            {
                OrderLines[i].SetActive(true);
            }
        }
    }

    private IEnumerator InitCar(bool first = false)
    {
        // The serialized car reference is replaced by the spawned copy, so every later method acts
        // on that copy.
        car = Instantiate(car);
        car.InitManual();

        car.gameObject.SetActive(true);
        car.transform.parent = transform;

        GameCamera.OnClick += CarClick_OnClick;

        // After a short wait, the car's state depends on the active quest: with one, OnGetBack
        // sets canTakeReward and plays the handover; without one, the car idles.
        if (!first)
        {
            car.transform.position = DeliveryPosition;
			yield return new WaitForSeconds(0.2f);
            if (Player.Current.Quests.ActiveCarQuest != null)
            {
                OnGetBack(car);
            }
            else
            {
                OnGetBackEmpty(car);
            }

            var unit = car.GetComponent<TownUnit>();
            unit.appearance.TurnToward(InitPosition);
        }
        else
        {
            car.transform.position = InitPosition;

            // On a first run the car drives in from InitPosition at the fast speed, and
            // OnGetBackEmpty removes its own hook when the car stops.
            car.OnStop += OnGetBackEmpty;
            car.Move(DeliveryPosition);

            SpeedUp();
        }

    }

    void CarClick_OnClick(Transform clicked)
    {
        // GameCamera.OnClick fires for any click, so only clicks on this car's transform count.
        if (clicked == car.Trans)
        {
            OnTap();
        }
    }

    /// <summary>
    /// Each tap takes the first case that applies: a locked car shows the unlock level; a pending
    /// reward is paid out; an unrepaired station opens the repair dialog; a car on its way shows a
    /// message; anything else opens the quest list.
    /// </summary>
    public void OnTap() { 
        if (Player.Active.IsCurrent() && car != null)
        {
                   
            if (!Player.Current.Quests.CarUnlocked)
            {
                SoaringText.instance.Init(Player.Current.Quests.CarUnlockedLevel, 1f);
            }
            else if (canTakeReward)
            {
                TakeCarReward();
            }
            else if (!Player.Current.Quests.DeliveryRepaired) {
                UIRepairDelivery.Show(Player.Current.Quests.DeliveryRepairItems, () => { Player.Current.Quests.TryRepairDelivery(false); });
            }
            else if (Player.Current.Quests.ActiveCarQuest != null || car.IsMoving)
            {
                SoaringText.instance.Init(Language.Get("car_onway"));

                // The progress window opens only while a job exists, so it always has a timer to
                // show.
                if (jobs.GetCurrentJob() != null)
                {
                    WindowBase.Open<UIProgressDelivery>().Open(deliveryEntity);
                }
            }
            else
            {
                GUIManager.Instance.GetWindow<UICarQuests>().Open();
            }

        }
    }

    public void SpeedUp()
    {
        car.Speed = 20;
        SetSpeedUpMoveAnimations();
    }

    /// <summary>
    /// On level-up the quest list grows to GetCarQuestsCount but never shrinks. With a count of 3
    /// and a list of 2, one quest is generated for index 2 and OrderLines[2] is shown.
    /// </summary>
    void UpdateQuestCount()
    {
        if (!Player.Current.Quests.DeliveryRepaired) return;

        if (Player.Current.Quests.GetCarQuestsCount() > CarQuests.Count)
        {
            for (int i = CarQuests.Count; i < Player.Current.Quests.GetCarQuestsCount(); i++)
            {
                CarQuests.Add(Player.Current.Quests.GenerateCarQuestInfo(false));

                if (OrderLines[i] != null) OrderLines[i].SetActive(true);
            }
        }

        CheckQuestReady();
    }

    public void CheckQuestReady()
    {
		try {
        if (!Player.Current.Quests.DeliveryRepaired) return;

        // Hiding all marks first removes the mark of any quest that is no longer ready.
        foreach (GameObject mark in Marks)
        {
            if (mark != null) mark.SetActive(false);
        }

        int i = 0;
        bool hasReadyOrder = false;
        // The mark index follows the quest's position in the list. A quest gets a mark when it is
        // ready and its Number is not among the deleted quests. Any ready quest switches the
        // building to "on".
        foreach (CarQuestInfo carQuest in CarQuests)
        {
            if (carQuest != null && carQuest.IsReady() && !Player.Current.Quests.DeletedCarQuestsManager.Keys.ToList().Contains(x => x.Number == carQuest.Number))
            {
                hasReadyOrder = true;
                if (markPrefab != null && i < Marks.Length && Marks[i] != null)
                {
                    Marks[i].SetActive(true);
                }
            }
            else
            {
                if (i < Marks.Length && Marks[i] != null) {
                    Marks[i].SetActive(false);
                }
            }

            i++;
        }

        if (animator != null)
        {
            if (hasReadyOrder)
            {
                animator.CrossFade("on", 0);

            }
            else
            {
                animator.CrossFadeInFixedTime("off", 0);
            }
        }
		}
		catch (Exception) {
			
		}
    }

    /// <summary>
    /// Coins and experience are added in two separate NoCheck calls. The quest name goes back to
    /// the pool and the active quest is cleared. The car's idle state, the cleared flag and
    /// EndCarQuest then happen even when no quest was active.
    /// </summary>
    public void TakeCarReward()
    {

        if (Player.Current.Quests.ActiveCarQuest != null)
        {
            Player.Current.Items.AddItems(
                new List<Item> {
                new Item (Player.Current.Items.Coins.id, Player.Current.Quests.ActiveCarQuest.GetCoinReward ())
            }, null, StatisticTag.QUEST_STATION, ProcessMethod.NoCheck);

            Player.Current.Items.AddItems(
                new List<Item> {
                new Item (Player.Current.Items.Experience.id, Player.Current.Quests.ActiveCarQuest.GetExpReward ())
            }, null, StatisticTag.QUEST_STATION, ProcessMethod.NoCheck);
            
            Player.Current.Quests.EnabledNames.Add(Player.Current.Quests.ActiveCarQuest.Name);

            Player.Current.Quests.ActiveCarQuest = null;
        }
        
        car.GetComponent<UnitAppearance2DMechCar>().TriggerState("stoit_vp_on");
        canTakeReward = false;
        Player.Current.Quests.EndCarQuest();
    }

	/// <summary>
	/// Unsubscribing from the static and player events stops them from calling into a destroyed
	/// station.
	/// </summary>
	private void OnDestroy() {
		Player.Current.Items.ItemsUpdatedEvent -= OnItemsUpdated;
        Player.OnLevelUp -= OnLevelUp;

        GameCamera.OnClick -= CarClick_OnClick;
        car.OnStop -= OnGetBack;
        car.OnStop -= OnGetDestination;

        car.Stop();
    }

    public void StartQuest()
    {
        // The queued job's timer is what UIProgressDelivery shows and what GotJob checks on the
        // way back.
        jobs.AddJob(45);
        StartCoroutine(StartCar());
    }

    private IEnumerator StartCar()
    {
        car.Stop();
        car.Speed = defaultSpeed;
        SetMoveAnimation(false);
        ChangeAutoState("off_vp");

        // Removing both handlers before adding one means exactly one OnGetDestination hook is
        // attached, since adding the same delegate twice would make it fire twice.
        car.OnStop -= OnGetBack;
        car.OnStop -= OnGetDestination;
        car.OnStop += OnGetDestination;

        yield return new WaitForSeconds(1f);
        ChangeAutoState("stoit_vp");
        yield return new WaitForSeconds(1f);

        car.Move(InitPosition);

    }

    public void OnGetDestination(Unit _unit)
    {
        // The hook removes itself first, so the return trip's stop does not trigger it again.
        this.car.OnStop -= OnGetDestination;
        GetBackCar();
    }

    public void GetBackCar()
    {
        try {
            // The loaded animation is used only while a job remains. If anything in the try throws
            // (a null jobs, for example), the car is placed at DeliveryPosition and the reward
            // becomes available without an OnGetBack hook.
            if (jobs.GotJob())
            {
                SetMoveAnimation(true);
            }
            car.Move(DeliveryPosition);
        }
        catch {
            canTakeReward = true;
            car.transform.position = DeliveryPosition;
            return;
        }
        
        car.OnStop += OnGetBack;
    }

    private void OnGetBackEmpty(Unit _unit)
    {
        // Stopping all coroutines cancels any car animation sequence still running before the new
        // one starts.
        StopAllCoroutines();
        StartCoroutine(PlayCarBackEmptyAnimation());
        this.car.OnStop -= OnGetBackEmpty;
    }

    private void OnGetBack(Unit _unit)
    {
        canTakeReward = true;
        StopAllCoroutines();
        StartCoroutine(PlayCarBackAnimation());
        this.car.OnStop -= OnGetBack;
        AudioController.Play("beep", transform);
    }

    private bool CheckCarPosition(Vector3 position)
    {
        // True when the car is within 1 unit of the position.
        return Vector3.Distance(car.transform.position, position) < 1;
    }

    #region Animations

    private IEnumerator PlayCarBackEmptyAnimation()
    {
        ChangeAutoState("on_vp");
        yield return new WaitForSeconds(1f);
        ChangeAutoState("stoit_vp_on");
    }
    
    private IEnumerator PlayCarBackAnimation()
    {
        ChangeAutoState("otdaet_zoloto_p");
        yield return new WaitForSeconds(2f);

        // The idle-with-gold state is shown only if the reward was not taken during the 2-second
        // handover.
        if (canTakeReward)
        {
            ChangeAutoState("stoit_zoloto_p");
        }
        
    }

    private void ChangeAutoState(string stateName)
    {
        car.GetComponent<UnitAppearance2DMechCar>().TriggerState(stateName);
    }

    /// <summary>
    /// When true, both directions use the "_full" variants of the drive animations.
    /// </summary>
    private void SetMoveAnimation(bool haveReward)
    {
        if (haveReward)
        {
            car.GetComponent<UnitAppearance2DMechCar>().AnimFwdMove = "edet_vl_full";
            car.GetComponent<UnitAppearance2DMechCar>().AnimBackMove = "edet_vp_full";
        }
        else
        {
            car.GetComponent<UnitAppearance2DMechCar>().AnimFwdMove = "edet_vl";
            car.GetComponent<UnitAppearance2DMechCar>().AnimBackMove = "edet_vp";
        }
    }

    private void SetSpeedUpMoveAnimations()
    {
        car.GetComponent<UnitAppearance2DMechCar>().AnimFwdMove = "mchit_l";
        car.GetComponent<UnitAppearance2DMechCar>().AnimBackMove = "mchit_p";
    }

    #endregion
    /// <summary>
    /// This is the same on-the-way condition that OnTap uses.
    /// </summary>
    internal bool CarOnWay()
    {
        return Player.Current.Quests.ActiveCarQuest != null || car.IsMoving;
    }
}
