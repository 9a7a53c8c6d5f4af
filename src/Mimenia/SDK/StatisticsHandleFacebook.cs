/*
 * Forwards only payment events to Facebook's LogPurchase, passing the price as the amount and
 * _type as the currency. Plain events and flushes do nothing.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Mimenia.SDK
{
    public class StatisticsHandleFacebook : StatisticsHandle
    {
        public override string GetKey
        {
            get { return "fbk"; }
        }

        public override void SetEvent(string _eventName, string _eventData = null)
        {
        }

        public override void SetEventPayment(string _eventName, string _type = null, float _price = 0)
        {
            Facebook.Unity.FB.LogPurchase(_price, _type);
        }

        public override void SendEvents()
        {
        }
    }
}
