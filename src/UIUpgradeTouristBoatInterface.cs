/*
 * Window for the tourist boat's upgrade. Set opens it, stores the needed items and the upgrade
 * callback, and fills one buy element per item. The upgrade button runs the callback and then
 * closes. Closing clears the element list, so the next Set builds it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK;

public class UIUpgradeTouristBoatInterface : WindowBase
{
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Button upgradeButton;
    [SerializeField]
    GUIList needsPrefab;

    [SerializeField]
    Text currentLevel;
    [SerializeField]
    Text nextLevel;

    IList<Item> needs;
    System.Action onUpgrade;

    void CloseWindow()
    {
        Close();
    }

    void Upgrade()
    {
        Close();
    }

    protected void Init()
    {
        int id = 0;
        foreach (Item i in needs)
        {
            ((BuyItemPrefab)needsPrefab.getElement(id)).Init(i, Init, StatisticTag.boat);
            id++;
        }
    }

    public void Set(IList<Item> needs, System.Action onUpgrade, int currentLevelBoat = -1)
    {
        Open();
        this.needs = needs;
        this.onUpgrade = onUpgrade;
        // The default of -1 hides both level texts; Show always leaves it at -1. A level of 3
        // reads 3 now and 4 after the upgrade.
        currentLevel.enabled = currentLevelBoat > -1;
        nextLevel.enabled = currentLevelBoat > -1;

        if (currentLevelBoat > -1)
        {
            currentLevel.text = Language.Get("current_boat_capacity").Replace("{0}",currentLevelBoat.ToString());
            nextLevel.text = Language.Get("upgrade_boat_to").Replace("{0}", (currentLevelBoat+1).ToString());
        }

        Init();
    }

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        // The callback runs before Close, while the window is still open.
        upgradeButton.onClick.AddListener(() => {
            onUpgrade?.Invoke();
            Upgrade();   
        });
        base.Awake();
    }

    public override void OnClose()
    {
        needsPrefab.Clear();
    }

    public static void Show(IList<Item> items, System.Action onUpgrade)
    {
        GUIManager.Instance.GetWindow<UIUpgradeTouristBoatInterface>().Set(items, onUpgrade);
    }
}
