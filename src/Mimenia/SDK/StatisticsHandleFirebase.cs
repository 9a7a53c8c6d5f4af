/*
 * Logs each event directly to Firebase Analytics, so the handle buffers nothing and SendEvents has
 * no work.
 */
using Mimenia.SDK;
using Firebase.Analytics;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Mimenia.SDK
{
    public class StatisticsHandleFirebase : StatisticsHandle
    {
        public override string GetKey
        {
            get { return "fire"; }
        }

        /// <summary>
        /// LEVEL maps to Firebase's standard level-up event, with the data as the level parameter.
        /// Any other tag is logged under its own name, with the data as the value parameter.
        /// </summary>
        public override void SetEvent(string _eventName, string _eventData = null)
        {
            switch (_eventName)
            {
                case StatEvent.LEVEL:
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp, new Parameter(FirebaseAnalytics.ParameterLevel, _eventData));
                    break;
                default:
                    FirebaseAnalytics.LogEvent(_eventName, new Parameter(FirebaseAnalytics.ParameterValue, _eventData));
                    break;
            }
        }

        /// <summary>
        /// Both known payment tags log currency, value and the current player's level: inapp_valid
        /// as the standard purchase event and ad_reward under its own name. Any other tag logs
        /// _type as the content type, along with the price.
        /// </summary>
        public override void SetEventPayment(string _eventName, string _type = null, float _price = 0)
        {
            switch (_eventName)
            {
                case StatPurchaseEvent.inapp_valid:
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, new Parameter(FirebaseAnalytics.ParameterCurrency, _type), new Parameter(FirebaseAnalytics.ParameterValue, _price), new Parameter(FirebaseAnalytics.ParameterLevel, Player.Current.level.ToString()));
                    break;
                case StatPurchaseEvent.ad_reward:
                    FirebaseAnalytics.LogEvent("ad_reward", new Parameter(FirebaseAnalytics.ParameterCurrency, _type), new Parameter(FirebaseAnalytics.ParameterValue, _price), new Parameter(FirebaseAnalytics.ParameterLevel, Player.Current.level.ToString()));
                    break;
                default:
                    FirebaseAnalytics.LogEvent(_eventName, new Parameter(FirebaseAnalytics.ParameterContentType, _type), new Parameter(FirebaseAnalytics.ParameterPrice, _price));
                    break;
            }
        }

        public override void SendEvents()
        {
        }
    }
}
