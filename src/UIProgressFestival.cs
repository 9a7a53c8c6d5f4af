/*
 * Window that shows the remaining time of an entity's festival job queue, along with the bonus,
 * the added time and the gem price of a speed-up. Open calls Init only after the base Open
 * succeeds. Init subscribes to the queue's update and finish events, which refresh the timer text
 * and close the window, and OnClose unsubscribes from them. A speed-up pays gems, finishes the
 * current job and queues a new one lasting the added festival time plus the time that was left.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressFestival : WindowBase
{
    [SerializeField]
    private Button speedUpButton;
    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Text speedUpPriceText;
    [SerializeField]
    private Text bonusText;
    [SerializeField]
    private Text addedTimeText;
    [SerializeField]
    private Text timeText;

    ComponentJobQueueData jobData;

    public static UIProgressFestival Instance;

    public void Init(EntityBase entityBase)
    {
        Init(entityBase.GetData<ComponentJobQueueData>());
    }

    public void Init(ComponentJobQueueData _jobData)
    {
        if (_jobData == null)
        {
            Debug.Log("Trying to init UIProgressInterface with null data");
            return;
        }

        // A multiplier of 1.5 gives (1.5 - 1) * 100 = 50, shown as "+ 50%".
        bonusText.text = "+ " + (CBQuestManager.currentFestivalMultiplier-1) * 100 + "%";
        addedTimeText.text = "+ " + Clocks.SecToTime(Player.Current.Quests.addedFestivalTime);
        speedUpPriceText.text = Player.Current.Quests.FestivalSpeedUp.ToString();

        jobData = _jobData;

        jobData.OnProduceFinish += JobFinish;
        jobData.OnProduceUpdate += OnUpdate;

        // Shows the current timer at once instead of waiting for the first update event.
        OnUpdate(jobData, jobData.GetCurrentJob());
    }

    public void SetProgress(int _seconds)
    {
        timeText.text = Clocks.SecToTime(_seconds);
    }

    void OnUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        if (_entityJob != null)
        {
            SetProgress(_entityJob.Timer);
        }
    }

    void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        Close();
    }

    bool CanSpeedUp()
    {
        int price = Player.Current.Quests.FestivalSpeedUp;
        // This call attempts the gem removal, so CanSpeedUp should only be called when a speed-up
        // is actually wanted.
        if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, price, gameObject, StatisticTag.RECIPE_SPEEDUP))
            return true;
        return false;
    }

    void SpeedUp()
    {
        // Without a running job there is nothing to speed up, so nothing is paid.
        if (jobData == null || jobData.GetCurrentJob() == null)
            return;
        if (CanSpeedUp())
        {
            // The timer is read before DoCurrentJob so the unused time carries over: with 300
            // seconds left and 600 added, the new job lasts 900 seconds.
            var currentTimer = jobData.GetCurrentJob().Timer;
            jobData.DoCurrentJob();
            jobData.AddJob(Player.Current.Quests.addedFestivalTime + currentTimer);
        }
        else
        {
            UIBank.ShowPage(Player.Current.Items.Gems.id, StatisticTag.RECIPE_SPEEDUP);
        }
    }

    public override void OnClose()
    {
        // A failed Init leaves no job data to unsubscribe from.
        if (jobData != null)
        {
            jobData.OnProduceFinish -= JobFinish;
            jobData.OnProduceUpdate -= OnUpdate;
        }
        gameObject.SetActive(false);
    }

    public override bool Open(EntityBase _entity)
    {
        if (Open())
        {
            Init(_entity);
            return true;
        }
        return false;
    }

    protected override void Awake()
    {
        // The last window of this type to run Awake becomes the static Instance.
        Instance = this;
        speedUpButton.onClick.AddListener(SpeedUp);
        closeButton.onClick.AddListener(Close);
        base.Awake();
    }
}
