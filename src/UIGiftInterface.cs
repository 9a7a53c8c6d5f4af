using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK;

/// <summary>
/// Gift window; Set opens it, stores the gift list and shows it; closing collects the gifts.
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
        items.Clear();
        for (int i = 0; i < gifts.Count; i++)
            ((ItemPrefab)items.getElement(i, true)).Init(gifts[i].id, ((int)gifts[i].Count).ToString());
    }

    /// <summary>
    /// Closing the window collects the gifts shown.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        if (gifts == null) return;
        Player.Current.Items.AddItems(gifts, null, Mimenia.SDK.Plugins.StatisticTag.CollectionBox, ProcessMethod.Final);
        gifts = null;
    }

    public static void Show(IList<Item> gifts)
    {
        GUIManager.Instance.GetWindow<UIGiftInterface>().Set(gifts);
    }
}
