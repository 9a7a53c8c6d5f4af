/*
 * Describes one bank offer with its base price, tag, sticker and granted item, and derives display
 * strings from those fields.
 */
using System;
using UnityEngine;

namespace Mimenia.SDK.IAP
{
[Serializable]
public class VirtualGood
{
    public float _price;

    public string _tag;
    public string page; //вставка кнопки на другие страницы

    public bankPromoIcons showBanner;

    [Id(typeof(ItemDatabase))] public int id;
    public int amount;

    private string loadedPrice = "";
    public string price
    {
        get
        {
            // Without a store-loaded price, this formats the base price and currency; for example,
            // 4.99 with no currency set gives "4.99 $".
            if (string.IsNullOrEmpty(loadedPrice))
            {
                return string.Format("{0} {1}", _price, currency);
            }
            return loadedPrice;
        }
        set
        {
            loadedPrice = value;
        }
    }

    private string _currency = "";
    public string currency { get => string.IsNullOrEmpty(_currency) ? "$" : _currency; set => _currency = value; }

    /// <summary>
    /// The bundle identifier is appended, so tag "gems" with identifier "x" yields "gems.x".
    /// </summary>
    public string tag => _tag + "." + Config.CurrentBundle.identifier;

    public string icon
    {
        get
        {
            switch (showBanner)
            {
                case bankPromoIcons.BEST:
                    return "stiker_best";
                case bankPromoIcons.HIT:
                    return "stiker_hit";
                case bankPromoIcons.HOT:
                    return "stiker_hot";
                case bankPromoIcons.NEW:
                    return "stiker_new";
            }

            // Any other showBanner value yields an empty sticker name.
            return "";
        }
    }

    [NonSerialized]
    public bool canPurchase = true;
}
}
