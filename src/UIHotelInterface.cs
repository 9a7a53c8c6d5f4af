using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hotel window; listeners are added before base.Awake runs.
/// </summary>
public class UIHotelInterface : Mimenia.SDK.GUI.WindowBase
{
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Button upgradeButton;
    [SerializeField]
    Text levelText;
    [SerializeField]
    Text capacityText;

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        upgradeButton.onClick.AddListener(UpgradeHotel);
        base.Awake();
    }

    /// <summary>
    /// Shows the hotel's level (1 before its first upgrade) and the tourists that the ship brings.
    /// </summary>
    public override void OnOpen()
    {
        var quests = Mimenia.SDK.Player.Current.Quests;
        levelText.text = Language.Get("hotel_level").Replace("{0}", (quests.HotelLevel + 1).ToString());
        capacityText.text = Language.Get("current_boat_capacity").Replace("{0}", quests.currentShipCapacity.ToString());
    }

    private void CloseWindow()
    {
        Close();
    }

    /// <summary>
    /// Leads to the hotel's upgrade window.
    /// </summary>
    private void UpgradeHotel()
    {
        Close();
        Open<UIUpgradeHotelInterface>();
    }
}
