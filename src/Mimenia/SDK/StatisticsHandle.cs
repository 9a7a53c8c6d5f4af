/*
 * Base class for the analytics back ends that Statistics routes events to. Each handle names
 * itself with a save key, declares which tags it accepts, takes plain and payment events, flushes
 * on request, and may save and restore its own state.
 */
using System.Collections.Generic;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Mimenia.SDK
{
    public abstract class StatisticsHandle : MonoBehaviour
    {
        public abstract string GetKey { get; }

        /// <summary>
        /// Exact string match against both tag lists, so a name selected in either list counts as
        /// supported.
        /// </summary>
        public bool IsTagSupported(string _event)
        {
            for (int i = supportedTags.Count - 1; i >= 0; i--)
            {
                if (supportedTags[i] == _event)
                    return true;
            }

            for (int i = supportedPurchaseTags.Count - 1; i >= 0; i--)
            {
                if (supportedPurchaseTags[i] == _event)
                    return true;
            }

            return false;
        }

        [SerializeField, TitleGroup("Tags"), HorizontalGroup("Tags/h", 0.5f), CustomEnumFlags(typeof(StatEvent))]
        private List<string> supportedTags = new List<string>();
        [SerializeField, HorizontalGroup("Tags/h", 0.5f), CustomEnumFlags(typeof(StatPurchaseEvent))]
        private List<string> supportedPurchaseTags = new List<string>();

        public abstract void SetEvent(string _eventName, string _eventData = null);
        public abstract void SetEventPayment(string _eventName, string _type = null, float _price = 0);

        public abstract void SendEvents();

        /// <summary>
        /// The default null means nothing is saved for this handle.
        /// </summary>
        public virtual JsonObject Serialize()
        {
            return null;
        }

        public virtual void Deserialize(JsonObject _data)
        {
        }
    }
}
