using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tourist shop upgrade window; only Close has behaviour, the other buttons do nothing yet.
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

    private void AddTourist()
    {
    }

    private void AddCoins()
    {
    }

    private void AddExpirience()
    {
    }

    private void ReduceServiceTime()
    {
    }
}
