using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Items
{
    public partial class PlayerItems
    {
        /// <summary>
        /// The storage is full: offers its extension.
        /// </summary>
        public void ExtendStorage()
        {
            UIExtendStorageInterface.Show();
        }

        /// <summary>
        /// Grants a paid bank bundle, by its store SKU, to the current player.
        /// </summary>
        public static void purchase(string _sku)
        {
            IAP.VirtualGood good = IAP.BankBundles.getBySKU(_sku);
            if (good == null)
            {
                Debug.LogError("No bundle " + _sku);
                return;
            }
            Player.Current.Items.AddItem(good.id, good.amount, null, StatisticTag.BUY, ProcessMethod.Final);
        }
    }
}
