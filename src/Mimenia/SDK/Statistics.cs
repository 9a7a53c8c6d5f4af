/*
 * Records analytics events raised by game code and by player, purchase and ad callbacks, and sends
 * each one to the StatisticsHandle components on the same GameObject. A static cache maps each
 * known tag to the handles that support it. Recording an event arms a one-shot clock timer, and
 * when the timer fires SendEvents asks every handle to flush what it holds. Handle state is saved
 * and restored through PlayerData, matched to each handle by its GetKey string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Mimenia.SDK
{
    public class Statistics : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Every static entry point returns early while it is still null, so events
        /// raised before Awake are dropped.
        /// </summary>
        private static Statistics instance = null;

        [SerializeField, DisplayAsString, ValidateInput("ValidateItem", null, InfoMessageType.Error), ListDrawerSettings(IsReadOnly = true, OnTitleBarGUI = "DrawHeader")]
        StatisticsHandle[] handles = new StatisticsHandle[0];
        [ShowInInspector, LabelWidth(100), HorizontalGroup("tags", 0.5f)]
        StatEvent normalTags = new StatEvent() { Value = StatEvent.Values.First() };
        [ShowInInspector, LabelWidth(100), HorizontalGroup("tags", 0.5f)]
        StatPurchaseEvent purchaseTags = new StatPurchaseEvent() { Value = StatPurchaseEvent.Values.First() };

        /// <summary>
        /// Maps each tag name to the handles that support it. CacheEvents builds it once, and the
        /// static methods share it.
        /// </summary>
        private static Dictionary<string, List<StatisticsHandle>> eventHandleSupport;

        /// <summary>
        /// Delay added to Clocks.time when the send timer is armed. With the default 300 and a
        /// first event at time 10, the flush runs at 310.
        /// </summary>
        public int SendTimeout = 300;

        /// <summary>
        /// The order matters: CacheEvents reads handles, so GetComponents must run first, and
        /// instance must be set before the subscribed callbacks route events through it.
        /// </summary>
        private void Awake()
        {
            handles = GetComponents<StatisticsHandle>();

            instance = this;
            CacheEvents();
            SubscribeEvents();
            Deserialize();
        }

#region Statistics

        public static void UserStuck(string pItem)
        {
            string tag = "user_stuck_" + pItem;
        }

        public static void VoteRequest()
        {
            if (!IsLogEvent())
                return;

            string tag = Plugins.StatisticTag.VOTE_REQUEST.ToString();
        }

        public static void VoteFollow()
        {
            if (!IsLogEvent())
                return;

            string tag = Plugins.StatisticTag.VOTE_FOLLOW.ToString();
        }

        public static void CityRenamed()
        {
            if (!IsLogEvent())
                return;

            string tag = Plugins.StatisticTag.TOWN_NAMED.ToString();
        }

        /// <summary>
        /// True only when NativeTools.isLegal is set and a current player exists, is the current
        /// one and has finished loading.
        /// </summary>
        private static bool IsLogEvent()
        {
            if (Mimenia.SDK.Tools.NativeTools.isLegal == false)
                return false;

            return Player.Current != null && Player.Current.IsCurrent() && Player.Current.Loaded;
        }
#endregion

        #region Internal
        /// <summary>
        /// Each callback checks NativeTools.isLegal when it fires. A level-up sends LEVEL with the
        /// level as text. A load sends FIRST for a new profile and LOGIN otherwise. A validated
        /// purchase sends PAYMENT plus inapp_valid, and a successful ad view sends AD plus
        /// ad_reward.
        /// </summary>
        private void SubscribeEvents()
        {
            Player.OnLevelUp += (_player =>
            {
                if (_player.IsCurrent() && Mimenia.SDK.Tools.NativeTools.isLegal)
                {
                    SetEvent(StatEvent.LEVEL, _player.level.ToString());
                }
            });

            Player.OnLoaded += ((_player, _isFirstLoad) =>
            {
                if (_player.IsCurrent() && Mimenia.SDK.Tools.NativeTools.isLegal)
                {
                    SetEvent(_player.IsNewProfile ? StatEvent.FIRST : StatEvent.LOGIN);
                }
            });

            PlayerValue.OnPurchaseValidated += ((_packageID, _localePrice, _currencyISO) =>
            {
                if (Mimenia.SDK.Tools.NativeTools.isLegal)
                {
                    SetEvent(StatEvent.PAYMENT, _packageID);
                    SetEventPayment(StatPurchaseEvent.inapp_valid, _currencyISO, _localePrice);
                }
            });

            AdsMimenia.OnVideoShown += ((_ok, _type, _value, _actionID) =>
            {
                if (_ok && Mimenia.SDK.Tools.NativeTools.isLegal)
                {
                    SetEvent(StatEvent.AD, _actionID);
                    SetEventPayment(StatPurchaseEvent.ad_reward, _type, (float)_value);
                }
            });
        }

        /// <summary>
        /// Arms the timer only when none is pending, so later events don't push the flush back.
        /// With SendTimeout 300, events at times 10 and 50 still flush at 310.
        /// </summary>
        static void StartTimer()
        {
            if (Mimenia.SDK.Tools.Clocks.IsSubscribed(instance) == false)
            {
                Mimenia.SDK.Tools.Clocks.Subscribe(instance, Mimenia.SDK.Tools.Clocks.time + instance.SendTimeout, SendEvents);
            }
        }

        static void StartTimer(int _time)
        {
            Mimenia.SDK.Tools.Clocks.Subscribe(instance, Mimenia.SDK.Tools.Clocks.time + _time, SendEvents);
        }

        static void StopTimer()
        {
            Mimenia.SDK.Tools.Clocks.Unsubscribe(instance);
        }

        /// <summary>
        /// Builds one list per tag from both Values arrays. A known tag that no handle supports
        /// gets an empty list, so its events go nowhere. Dictionary.Add throws on a repeated key,
        /// so the two arrays must not share a name.
        /// </summary>
        private void CacheEvents()
        {
            eventHandleSupport = new Dictionary<string, List<StatisticsHandle>>(StatEvent.Values.Length);

            for (int i = 0; i < StatEvent.Values.Length; i++)
            {
                string eventName = StatEvent.Values[i];
                List<StatisticsHandle> handleSupport = new List<StatisticsHandle>(handles.Length);

                for (int j = 0; j < handles.Length; j++)
                {
                    if (handles[j].IsTagSupported(eventName))
                        handleSupport.Add(handles[j]);
                }

                eventHandleSupport.Add(eventName, handleSupport);
            }

            for (int i = 0; i < StatPurchaseEvent.Values.Length; i++)
            {
                string eventName = StatPurchaseEvent.Values[i];
                List<StatisticsHandle> handleSupport = new List<StatisticsHandle>(handles.Length);

                for (int j = 0; j < handles.Length; j++)
                {
                    if (handles[j].IsTagSupported(eventName))
                        handleSupport.Add(handles[j]);
                }

                eventHandleSupport.Add(eventName, handleSupport);
            }
        }

        /// <summary>
        /// A null result means the name is not a cached tag, and callers then fall back to every
        /// handle.
        /// </summary>
        [CanBeNull]
        static IList<StatisticsHandle> GetSupported(string _event)
        {
            return eventHandleSupport.GetOrDefault(_event, null);
        }
        #endregion

        public static void SetEvent(StatEvent _eventName, string _eventData = null)
        {
            SetEvent((string)_eventName, _eventData);
        }

        public static void SetEventPayment(StatPurchaseEvent _eventName, string _type = null, float _price = 0)
        {
            SetEventPayment((string)_eventName, _type, _price);
        }

        /// <summary>
        /// Ignores calls made before Awake and calls with an empty name. Routes the event to the
        /// cached handles for its tag, or to all handles for an unknown name, then arms the send
        /// timer.
        /// </summary>
        public static void SetEvent(string _eventName, string _eventData = null)
        {
            if (instance == null)
                return;

            if (string.IsNullOrEmpty(_eventName))
                return;

            IList<StatisticsHandle> toProcess = GetSupported(_eventName) ?? instance.handles;

            foreach (var handle in toProcess)
            {
                // Each handle gets its own try block, so an exception from one handle is only
                // logged and stops neither the other handles nor the timer start.
                try
                {
                    handle.SetEvent(_eventName, _eventData);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }

            StartTimer();
        }

        public static void SetEventPayment(string _eventName, string _type = null, float _price = 0)
        {
            if (instance == null)
                return;

            if (string.IsNullOrEmpty(_eventName))
                return;

            IList<StatisticsHandle> toProcess = GetSupported(_eventName) ?? instance.handles;

            foreach (var handle in toProcess)
            {
                try
                {
                    handle.SetEventPayment(_eventName, _type, _price);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }

            StartTimer();
        }

        [HideInEditorMode, Button(ButtonSizes.Medium)]
        public static void SendEvents()
        {
            if (instance == null)
                return;

            // Clearing the timer first means the next recorded event arms a fresh one.
            StopTimer();

            foreach (var handle in instance.handles)
            {
                try
                {
                    handle.SendEvents();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        /// <summary>
        /// Registers Serialize under "stat" and reads back the stored object. Each saved entry goes
        /// to the handle whose key matches its "__k" value. Entries with no matching handle are
        /// skipped, and handles without an entry keep their state.
        /// </summary>
        private void Deserialize()
        {
            var _restored = PlayerData.GlobalSerializationSubscribe<JsonObject>("stat", Serialize);

            var _handles = JSONHelper.Get<JsonArray>(_restored, "h");
            if (_handles != null)
            {
                foreach (JsonObject _reInfo in _handles)
                {
                    var _handleKey = JSONHelper.Get<string>(_reInfo, "__k");
                    var _itm = Array.Find(this.handles, t => t.GetKey == _handleKey);
                    if (_itm != null)
                        _itm.Deserialize(_reInfo);
                }
            }
        }

        /// <summary>
        /// Produces {"h":[...]} with one object per handle that returned data, each tagged with its
        /// GetKey under "__k". Handles that return null are left out.
        /// </summary>
        private JsonObject Serialize()
        {
            JsonObject _wrap = new JsonObject();

            var _handles = new JsonArray(handles.Length);

            foreach (var _handle in handles)
            {
                var _data = _handle.Serialize();
                if (_data == null)
                    continue;

                _data["__k"] = _handle.GetKey;

                _handles.Add(_data);
            }

            _wrap["h"] = _handles;

            return _wrap;
        }
    }
}
