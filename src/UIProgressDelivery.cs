/*
 * Window that shows the countdown of a delivery job. Open reads the job queue from the entity,
 * subscribes to its begin, update and finish events and shows the speed-up price. JobBegin sets
 * the maximum from the job's length, and each update turns the remaining seconds into the time
 * text and a filling slider. Closing removes the button listener and the subscriptions. Speed-up
 * spends gems if it can and otherwise opens the gem bank.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressDelivery : WindowBase
{
    [SerializeField]
    private Button speedUpButton;
    [SerializeField]
    private Text timeText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private ExpSlider slider;

    private ComponentJobQueueData jobData;
    private EntityDelivery delivery;
    /// <summary>
    /// The divisor for progress, 60 until a job begins. A job length of 0 makes the slider value
    /// NaN or infinite, since the division is done in floats.
    /// </summary>
    private int max = 60;

    public void SetMax(int _max)
    {
        max = _max;
    }

    public void SetProgress(int _seconds)
    {
        timeText.text = Clocks.SecToTime(_seconds);
        // The slider fills as the timer counts down: with max 45 and 30 seconds left, it is 15 /
        // 45 ≈ 0.33.
        slider.value = (float)(max - _seconds) / max;
    }

    public void Subscribe(ComponentJobQueueData _jobData)
    {
        // Detaching from the previous queue first keeps reopening from adding duplicate handlers.
        Unsubscribe();

        jobData = _jobData;

        if (jobData == null)
        {
            Debug.Log("Subscribe null jobData");
            Close(false);
            return;
        }

        jobData.OnProduceUpdate += JobUpdate;
        jobData.OnProduceBegin += JobBegin;
        jobData.OnProduceFinish += JobFinish;

        // Calling this at once fills the window with the current job instead of waiting for the
        // next event.
        JobBegin(jobData, jobData.GetCurrentJob());
    }

    public void Unsubscribe()
    {
        if (jobData == null) return;

        jobData.OnProduceUpdate -= JobUpdate;
        jobData.OnProduceBegin -= JobBegin;
        jobData.OnProduceFinish -= JobFinish;

        jobData = null;
    }

    private void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        // Closing here leads to OnClose, which unsubscribes.
        SetProgress(0);
        Close(false);
    }

    private void JobBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        // A null job leaves the previous display as it was.
        if (_entityJob == null) return;

        SetMax(_entityJob.Length);
        JobUpdate(_componentJobQueueData, _entityJob);
    }

    private void JobUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        SetProgress(_entityJob.Timer);
    }

    void SpeedUp()
    {
        
        if (CanSpeedUp())
        {
            delivery.SpeedUp();
        }
        else
        {
            UIBank.ShowGem(StatisticTag.SPEEDUP_CAR);
        }
    }

    bool CanSpeedUp()
    {
        int price = Player.Current.Quests.DeliverySpeedUpPrice;

        // RemoveItem both checks the gem balance and spends it, and its result decides between
        // speeding up and opening the bank.
        if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, price, delivery.ViewGameObject, StatisticTag.SPEEDUP_CAR))
        {
            return true;
        }

        return false;
    }

    public override bool Open(EntityBase _entity)
    {
        // Returns false without opening when there is no entity or no job queue.
        if (_entity == null) return false;

        ComponentJobQueueData data = _entity.GetData<ComponentJobQueueData>();

        if (data == null)
        {
            Debug.Log("Trying to init UIProgressInterface with null data");
            return false;
        }

        // Set to null when the entity is not an EntityDelivery.
        delivery = _entity as EntityDelivery;
        Subscribe(data);
        priceText.text = Player.Current.Quests.DeliverySpeedUpPrice.ToString();

        return base.Open(_entity);
    }

    public override void OnClose()
    {
        // The listener is added on open and removed here, so there is one listener per opening.
        speedUpButton.onClick.RemoveAllListeners();
        Unsubscribe();
    }

    public override void OnOpen()
    {
        speedUpButton.onClick.AddListener(SpeedUp);
    }

}
