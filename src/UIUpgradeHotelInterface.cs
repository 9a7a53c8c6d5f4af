using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hotel upgrade window; listeners are added before base.Awake runs.
/// </summary>
public class UIUpgradeHotelInterface : Mimenia.SDK.GUI.WindowBase
{
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Button upgradeButton;
    [SerializeField]
    Text currentLevel;
    [SerializeField]
    Text nextLevel;
    [SerializeField]
    GUIList price;

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        upgradeButton.onClick.AddListener(UpgradeHotel);
        base.Awake();
    }

    /// <summary>
    /// Shows the ship's capacity now and after the upgrade, and the upgrade's price (held/needed).
    /// </summary>
    public override void OnOpen()
    {
        var quests = Mimenia.SDK.Player.Current.Quests;
        currentLevel.text = Language.Get("current_boat_capacity").Replace("{0}", quests.currentShipCapacity.ToString());
        nextLevel.text = Language.Get("upgrade_boat_to").Replace("{0}", (quests.currentShipCapacity + 1).ToString());
        price.Clear();
        for (int i = 0; i < quests.HotelUpgradeItems.Count; i++)
            ((ItemPrefab)price.getElement(i)).Init(quests.HotelUpgradeItems[i]);
    }

    private void CloseWindow()
    {
        Close();
    }

    /// <summary>
    /// Pays the hotel's upgrade (what is lacking is offered for gems) and upgrades it.
    /// </summary>
    private void UpgradeHotel()
    {
        Close();
        Mimenia.SDK.Player.Current.Quests.UpgradeHotel();
    }
}
