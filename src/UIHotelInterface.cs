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
    /// Leads to the hotel's upgrade window.
    /// </summary>
    private void UpgradeHotel()
    {
        Close();
        Open<UIUpgradeHotelInterface>();
    }
}
