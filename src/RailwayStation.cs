/*
 * Shows a railway station's state on the map. Awake ties the station to its entity and runs Init
 * each time the entity becomes visible; without an EntityView the object disables itself. Init
 * shows the work arrow only after repair. Until then it waits on the static OnTrainRepaired event;
 * once repaired it fills in the rewards and carriage icons and subscribes to the train quest
 * events.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class RailwayStation : MonoBehaviour {

    [SerializeField]
    SpriteRenderer buildingImage;
    [SerializeField]
    Sprite workImg;
    [SerializeField]
    GameObject workArrow;
    [SerializeField]
    Image[] doneCarriages;

    [SerializeField] private GUIList rewards;

    public static RailwayStation Instance;
    /// <summary>
    /// Caps how many train tasks are mapped to doneCarriages images.
    /// </summary>
    public int carriageCount = 4;

    EntityBase _entityBase { get; set; }

    void SetWork()
    {
        buildingImage.sprite = workImg;
    }
    
    void Init()
    {
        if (Player.Current == null)
        {
            Debug.LogError("Player.Current");
			return;
        }
        
        CBQuestManager quests = Player.Current.Quests;
        
        bool trainIsRepaired = quests.TrainIsRepaired;
        
        if (workArrow != null)
        {
            workArrow.SetActive(trainIsRepaired);
        }
        
        if (!trainIsRepaired)
        {
            // Init runs again once the train is repaired; OnDestroy removes this static hook.
            CBQuestManager.OnTrainRepaired += Init;
            return;
        }
        
        try
        {
            // The display is filled once now, then refreshed by the train events below.
            Quests_OnTrainReward();
            Quests_OnTrainTask();

            quests.OnTrainReturn += Quests_OnTrainSend;
            quests.OnTrainReward += Quests_OnTrainReward;
            quests.OnTrainTask += Quests_OnTrainTask;

            SetWork(); 
        }
        catch (System.Exception)
        {
        }
    }


    void Quests_OnTrainTask()
    {
        // Task index i maps to carriage image i, and images are only switched on here. For
        // example, tasks [active, done, active] enable images 0 and 2. Quests_OnTrainSend switches
        // them all off again.
        OtherQuestTask[] tasks = Player.Current.Quests.TrainQuest.tasks;

        int i = 0;
        foreach (OtherQuestTask task in tasks)
        {
            if (task.State == OtherQuestState.active && i < carriageCount)
            {
                Instance.doneCarriages[i].enabled = true;
            }
            i++;
        }
    }

    void Quests_OnTrainReward()
    {
        // The list is cleared first, then one element is requested by index for each probable
        // reward item, showing its id and count with its rotation reset.
        rewards.Clear(0);

        int i = 0;
        foreach (Item item in Player.Current.Quests.ProbableReward(Player.Current.Quests.TrainQuest))
        {
            ItemPrefab itemSmall = (ItemPrefab)rewards.getElement(i, true);
            itemSmall.Init(item.id, item.Count.ToString());
            itemSmall.transform.localRotation = Quaternion.identity;
            i++;
        }
    }

    void Quests_OnTrainSend()
    {            
        // When the train returns, every carriage icon is hidden until the task events mark them
        // again.
        foreach (Image img in doneCarriages)
        {
            if (img != null) img.enabled = false;
        }
    }

    /// <summary>
    /// A station that is gone (its town unloaded) waits for no repair.
    /// </summary>
    void OnDestroy()
    {
        CBQuestManager.OnTrainRepaired -= Init;
    }

    void Awake()
    {
        EntityView view = transform.GetComponent<EntityView>();

        // A station with no entity view has no quest data to show, so it is switched off.
        if (view == null)
        {
            gameObject.SetActive(false);
            return;
        }

        _entityBase = view.Entity;
        
        _entityBase.OnThisEntityVisibility += (entityView, visible) =>
        {
            if (visible)
            {
                Init();
            }
        };

        Instance = this;
    }
}
