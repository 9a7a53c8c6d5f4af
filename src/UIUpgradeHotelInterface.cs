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

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        upgradeButton.onClick.AddListener(UpgradeHotel);
        base.Awake();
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
