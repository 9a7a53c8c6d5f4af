/*
 * Opens a window listing items with localized title, text and button labels, and routes the
 * player's answer to callbacks. Set stores the accept callback for the OK button and binds the
 * decline callback to the close button.
 */
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine.UI;
using Mimenia.SDK.Plugins;
using Payment = Mimenia.SDK.Payment;

public class UIDefaultNeedItem : UINeedItem
{

    public Text title, text, buttonText;

    private Payment.EventHandler _onPayAccepted;

    public override void OkButtonClick()
    {
        // A null accept callback still closes the window.
        if (_onPayAccepted != null)
        _onPayAccepted();

        Close();

    }


    public void Set(IList<Item> items,Mimenia.SDK.Payment.EventHandler onPayAccepted, Mimenia.SDK.Payment.EventHandler onPayDeclined, string titleTag, string textTag,string buttonTextTag, StatisticTag pStatisticTag)
    {
        // Opens before the labels and items are filled in.
        Open();
        title.text = Language.Get(titleTag);
        text.text = Language.Get(textTag);
        buttonText.text = Language.Get(buttonTextTag);
        
        

        _onPayAccepted = onPayAccepted;
        closeButton.onClick.AddListener(delegate ()
        {
            if (onPayDeclined != null)
                onPayDeclined();
        });
        SetItems(items);
    }
}
