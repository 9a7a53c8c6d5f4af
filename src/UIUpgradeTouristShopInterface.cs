using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.GUI;

/// <summary>
/// Tourist shop upgrade window: each button pays the shop's upgrade for more tourists, coins, experience or a shorter trip.
/// </summary>
public class UIUpgradeTouristShopInterface : Mimenia.SDK.GUI.WindowBase
{
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Button touristButton;
    [SerializeField]
    Button coinsButton;
    [SerializeField]
    Button expirienceButton;
    [SerializeField]
    Button serviceTimeButton;

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        touristButton.onClick.AddListener(AddTourist);
        coinsButton.onClick.AddListener(AddCoins);
        expirienceButton.onClick.AddListener(AddExpirience);
        serviceTimeButton.onClick.AddListener(ReduceServiceTime);
        base.Awake();
    }

    private void CloseWindow()
    {
        Close();
    }

    /// <summary>
    /// The boat's upgrade window, for the shop's price: the ship brings one tourist more.
    /// </summary>
    private void AddTourist()
    {
        var quests = Mimenia.SDK.Player.Current.Quests;
        Close();
        GUIManager.Instance.GetWindow<UIUpgradeTouristBoatInterface>().Set(quests.TouristShopUpgradeItems,
            () => quests.UpgradeShip(quests.TouristShopUpgradeItems), quests.currentShipCapacity);
    }

    /// <summary>
    /// Each sale to a tourist pays one coin more.
    /// </summary>
    private void AddCoins()
    {
        var quests = Mimenia.SDK.Player.Current.Quests;
        quests.UpgradeTouristShop(() => quests.ShipCoinsPerSale++);
    }

    /// <summary>
    /// Each sale to a tourist gives one experience more.
    /// </summary>
    private void AddExpirience()
    {
        var quests = Mimenia.SDK.Player.Current.Quests;
        quests.UpgradeTouristShop(() => quests.ShipExpPerSale++);
    }

    /// <summary>
    /// The ship is away for half the time (a minute at least).
    /// </summary>
    private void ReduceServiceTime()
    {
        var quests = Mimenia.SDK.Player.Current.Quests;
        quests.UpgradeTouristShop(() => quests.ShipWaitTime = Mathf.Max(60, quests.ShipWaitTime / 2));
    }
}
