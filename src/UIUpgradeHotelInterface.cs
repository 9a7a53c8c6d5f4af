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

    private void UpgradeHotel()
    {
    }
}
