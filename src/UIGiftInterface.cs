using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK;

/// <summary>
/// Gift window; Set opens it before storing the gift list.
/// </summary>
public class UIGiftInterface : WindowBase
{
    [SerializeField]
    Animator giftAnim;
    [SerializeField]
    GUIList items;

    protected IList<Item> gifts = null;

    void Set(IList<Item> gifts)
    {
        Open();
        this.gifts = gifts;
    }

    public static void Show(IList<Item> gifts)
    {
        GUIManager.Instance.GetWindow<UIGiftInterface>().Set(gifts);
    }
}
