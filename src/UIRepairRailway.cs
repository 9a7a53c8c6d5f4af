/*
 * A window that lists the items needed for a railway repair. Show fetches the window, stores the
 * callback and fills the items; OK runs the callback and then closes. The two locale keys choose
 * the title and the description.
 */
using System;
using UnityEngine;

public class UIRepairRailway : UINeedBuyItemWithPicture
{
    private Action _onUpgrade;

    public static void Show(System.Collections.Generic.IList<Mimenia.SDK.Items.Item> items, Action onUpgrade)
    {
        Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UIRepairRailway>().Set(items, onUpgrade);
    }

    private void Set(System.Collections.Generic.IList<Mimenia.SDK.Items.Item> items, Action onUpgrade)
    {
        _onUpgrade = onUpgrade;

        SetItems(items);
    }

    public override void OkButtonClick()
    {
        // Without a callback, OK only closes the window.
        _onUpgrade?.Invoke();

        Close();
    }

    protected override string LocaleKeyDescription()
    {
        return "repair_train_text";
    }

    protected override string LocaleKeyTitle()
    {
        return "repair_train";
    }
}
