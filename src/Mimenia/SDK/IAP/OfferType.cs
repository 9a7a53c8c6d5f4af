/*
 * Describes a time-limited store offer: the bundle it sells, the base bundle it is priced against,
 * the player level and payment-count gate, how long it lasts in seconds and the cooldown before it
 * repeats.
 */
using System;
using System.Timers;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.IAP
{
    [Serializable]
    public class OfferType
    {
        public string _tag;
        public string _baseTag;
        public int LevelStart;
        public bool CheckPays;
        public int minPays;
        public int maxPays;
        public int offerTime = 3600;
        public long Cooldown = 12 * 3600;

        public VirtualGood myGood => BankBundles.getByTag(_tag);
        public VirtualGood baseGood => BankBundles.getByTag(_baseTag);
        /// <summary>
        /// Percentage by which this offer's bundle is cheaper than the base bundle, rounded to a
        /// whole number; both bundles are looked up by tag on every read.
        /// </summary>
        public int sale => Mathf.RoundToInt(100 - myGood._price / baseGood._price * 100);
    }
}
