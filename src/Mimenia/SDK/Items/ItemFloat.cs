using System;

namespace Mimenia.SDK.Items
{
    /// <summary>
    /// An item with a fractional count: a reward for one unit of work (one action, one item, one resident),
    /// made whole by ItemHelper.Convert.
    /// </summary>
    [Serializable]
    public class ItemFloat
    {
        public ItemData Data;
        public float Count;
    }
}
