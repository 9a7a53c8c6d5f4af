/*
 * Shows a countdown and gem price for speeding up one car quest, hiding itself once the price
 * reaches zero. ShowPanel picks the quest and computes its remaining time. UpdateTimer then
 * refreshes only that same quest, and the button wired in OnEnable pays before finishing the
 * speed-up.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;

public class DeliveryTimer : MonoBehaviour
{
    [SerializeField]
    private Button speedUpButton;

    [SerializeField]
    private Text timeText;

    [SerializeField]
    private Text priceText;

    private CarQuestInfo currentQuestInfo;
    private long maxTime;
    private long _currentTime;

    private EntityDelivery entityDelivery;

    public void UpdateTimer(CarQuestInfo carQuestInfo, long timeLeft)
    {
        if (carQuestInfo == currentQuestInfo)
        {
            SetProgress(timeLeft);
        }
    }

    public void ShowPanel(CarQuestInfo carQuestInfo)
    {
        currentQuestInfo = carQuestInfo;
        // Read here too: the panel may be shown before OnEnable has ever run.
        entityDelivery = Player.Current.Entities.GetEntity<EntityDelivery>();
        maxTime = entityDelivery.NewCarQuestTime;
        // For example, a duration of 600, a clock of 1000 and a deletion time of 1300 give 900
        // seconds left.
        long timeLeft = entityDelivery.NewCarQuestTime - Clocks.time + entityDelivery.GetQuestDeletionTime(carQuestInfo);
        SetProgress(timeLeft);

        gameObject.SetActive(true);
    }

    public void SetProgress(long timeLeft)
    {
        _currentTime = timeLeft;
        // Shows minutes:seconds with the seconds zero-padded, so 125 gives "2:05"; minutes are not
        // padded.
        timeText.text = timeLeft / 60 + ":" + (timeLeft % 60 > 9 ? (timeLeft % 60).ToString() : "0" + timeLeft % 60);
        int price = GamePricing.SpeedUpPrice(Clocks.time + timeLeft);
        priceText.text = price.ToString();

        if (price <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    void SpeedUp(bool force = false)
    {
        if (!force)
        {
            // The payment callback re-enters with force true, so the speed-up runs only after a
            // successful payment.
            Payment.Pay(new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(Clocks.time + _currentTime)), StatisticTag.BUILD, () => { SpeedUp(true); }, null, entityDelivery.ViewGameObject);
        }

        else
        {
            gameObject.SetActive(false);
            entityDelivery.QuestDeletionSpeedup(currentQuestInfo);
        }
    }

    private void OnEnable()
    {
        entityDelivery = Player.Current.Entities.GetEntity<EntityDelivery>();
        speedUpButton.onClick.AddListener(() =>
        { SpeedUp(); });
    }

    private void OnDisable()
    {
        // Clearing the listeners keeps the next OnEnable from stacking a duplicate click handler.
        speedUpButton.onClick.RemoveAllListeners();
    }
}
