using System.Collections.Generic;

namespace Mimenia.SDK.IAP
{
    public enum bankPromoIcons
    {
        NONE,
        BEST,
        HIT,
        HOT,
        NEW
    }

    /// <summary>
    /// The bank's bundles (read by DataManager from Resources/Databases/Bank): found by their store
    /// SKU (VirtualGood.tag) or by their own tag.
    /// </summary>
    public static class BankBundles
    {
        public static List<VirtualGood> bundles = new List<VirtualGood>();

        public static VirtualGood getBySKU(string _sku)
        {
            return bundles.Find(b => b.tag == _sku);
        }

        /// <summary>
        /// The tags of the bundles that the current player has bought, comma-separated; empty when none.
        /// </summary>
        public static string Buyed()
        {
            return string.Join(",", bundles.FindAll(b => Player.Current.LifeTimeValue.GetBuyCount(b._tag) > 0).ConvertAll(b => b._tag));
        }

        public static VirtualGood getByTag(string _tag)
        {
            return bundles.Find(b => b._tag == _tag);
        }
    }
}
