/*
 * Offers the player an area unlock for the area's item price. Show takes the window from the GUI
 * manager and inits it with the area. At or above the area's level it opens and lists the price;
 * below it, a floating message shows the needed level instead. OK pays, and on success the area is
 * set and unhighlighted before closing. Closing or the message hiding also removes the highlight.
 */
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine.UI;

using Mimenia.SDK.Plugins;
using Mimenia.SDK;
using Mimenia.SDK.GUI;

public class UIExtendAreaInterface : UINeedBuyItemWithPicture
{
    private Area _myArea;
    private int _minLevel;

    protected void ExtendStorage()
    {
        _myArea.Set(true, true);
        _myArea.ToggleHighlight(false);
        Close();
    }


    public override void OkButtonClick()
    {
        // ExtendStorage is passed as the callback to run after payment.
        Payment.Pay(needs, StatisticTag.CollectionBox, ExtendStorage, null, gameObject);
    }

    private IList<Item> needs;
    private void Init(Area area)
    {

        _myArea = area;
        // The area's Level serves as the lowest player level that may unlock it.
        _minLevel = _myArea.Level;
        if (Player.Current.level >= _minLevel)
            {
            if (!IsOpened)
                Open();
            needs = _myArea.ItemPrice;
            SetItems(needs);
        }
        else
        {
            SoaringText.instance.Init(_minLevel);
            SoaringText.instance.hideMessage += instance_hideMessage;
        }

    }

    protected void instance_hideMessage()
    {
        _myArea.ToggleHighlight(false);
    }

    public override void OnClose()
    {
        _myArea.ToggleHighlight(false);

        base.OnClose();
    }

    public static void Show(Area area)
    {
        GUIManager.Instance.GetWindow<UIExtendAreaInterface>().Init(area);
    }

    protected override string LocaleKeyDescription()
    {
        return "get_area_text";
    }

    protected override string LocaleKeyTitle()
    {
        return "learn_area";
    }
}
