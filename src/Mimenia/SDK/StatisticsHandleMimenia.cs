/*
 * Queues events as quoted string arrays in a static list and posts the whole queue as one form to
 * a server address. A coroutine copies the queue, clears it, posts the copy, and puts the batch
 * back if the post fails. Events added while a post is in flight wait for the next flush. A
 * non-empty queue is saved through Statistics and restored on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Networking;

namespace Mimenia.SDK
{
    public class StatisticsHandleMimenia : StatisticsHandle
    {
        public override string GetKey
        {
            get { return "frj"; }
        }

        [SerializeField, Title("Server")]
        private string serverURL = Networking.ServerConfig.uServer + Networking.ServerConfig.uStatistic;

        /// <summary>
        /// Built on first read and cached in a static field, so the serverURL of whichever instance
        /// reads it first is used by every instance. The address is serverURL, then the upper-cased
        /// platform name, a slash, the bundle identifier and "/stat.php".
        /// </summary>
        public string ServerAddress
        {
            get
            {
                if (string.IsNullOrEmpty(serverAddress))
                {
                    serverAddress = serverURL + Config.CurrentBundle.platform.ToString().ToUpper() + "/" + Config.CurrentBundle.identifier + "/stat.php";
                }

                return serverAddress;
            }
        }

        static string serverAddress = null;

        /// <summary>
        /// Static, so every instance shares one queue.
        /// </summary>
        static List<string> pendingEvents = new List<string>();

        public override void SetEvent(string _eventName, string _eventData = null)
        {
            pendingEvents.Add(EncodeEvent(_eventName, _eventData));
        }

        public override void SetEventPayment(string _eventName, string _type = null, float _price = 0)
        {
            pendingEvents.Add(EncodeEvent(_eventName, _type, _price.ToString()));
        }

        /// <summary>
        /// Wraps each value in quotes and joins the values with commas, so ("LEVEL", "5") gives
        /// ["LEVEL","5"].
        /// </summary>
        string EncodeEvent(params string[] _values)
        {
            var sb = new StringBuilder();
            sb.Append('[');
            for (int i = 0; i < _values.Length; i++)
            {
                if (i > 0)
                    sb.Append(',');

                sb.Append('"');

                sb.Append(_values[i]);

                sb.Append('"');
            }
            sb.Append(']');

            return sb.ToString();
        }

        /// <summary>
        /// Does nothing when the queue is empty or a post is already running.
        /// </summary>
        public override void SendEvents()
        {
            if (pendingEvents.Count == 0)
                return;

            if (sendCoroutine != null)
                return;

            sendCoroutine = StartCoroutine(SendEventsRoutine());
        }

        /// <summary>
        /// Wraps the encoded events in an outer array, for example [["LEVEL","5"],["AD","x"]].
        /// </summary>
        string StringEvents
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append("[");

                for (int i = 0; i < pendingEvents.Count; i++)
                {
                    if (i > 0)
                        sb.Append(',');

                    sb.Append(pendingEvents[i]);
                }
                sb.Append("]");

                return sb.ToString();
            }
        }

        /// <summary>
        /// The events field is read here, before the routine copies and clears the queue.
        /// </summary>
        UnityWebRequest MakeRequest()
        {
            WWWForm _form = new WWWForm();
            _form.AddField("udid", SystemInfo.deviceUniqueIdentifier);
            _form.AddField("events", StringEvents);
            _form.AddField("ver", Config.CurrentBundle.version.ToString());
            _form.AddField("ins", NativeTools.InstallerId);

            return UnityWebRequest.Post(ServerAddress, _form);
        }

        static Coroutine sendCoroutine;
        // The batch of the post in flight; null before the post begins and after it ends.
        static List<string> sentEvents;

        IEnumerator SendEventsRoutine()
        {
            // Waits one frame, so events recorded in the same frame as the flush still join this
            // batch.
            yield return null;

            var www = MakeRequest();

            sentEvents = new List<string>(pendingEvents);

            pendingEvents.Clear();

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                // Если что-то пошло не так, вернем запросы
                pendingEvents.AddRange(sentEvents);
            }

            sendCoroutine = null;
            sentEvents = null;
        }

        void OnDestroy()
        {
            // A destroy stops the post in flight: its batch goes back to the queue and the next
            // SendEvents posts again.
            if (sendCoroutine != null)
            {
                if (sentEvents != null) pendingEvents.AddRange(sentEvents);
                sentEvents = null;
                sendCoroutine = null;
            }
        }

        /// <summary>
        /// Replaces the whole queue with the saved "p" entries and skips empty ones.
        /// </summary>
        public override void Deserialize(JsonObject _data)
        {
            pendingEvents.Clear();

            var _p = JSONHelper.Get<JsonArray>(_data, "p");
            if (_p != null)
            {
                foreach (var entry in _p)
                {
                    string jsonValue = entry.Cast<string>();
                    if (string.IsNullOrEmpty(jsonValue) == false)
                        pendingEvents.Add(jsonValue);
                }
            }
        }

        /// <summary>
        /// Returns null for an empty queue, and Statistics then leaves it out of the save.
        /// </summary>
        public override JsonObject Serialize()
        {
            if (pendingEvents.Count == 0)
                return null;

            JsonObject _wrap = new JsonObject();

            var _a = new JsonArray(pendingEvents.Count);
            foreach (string itm in pendingEvents)
            {
                _a.Add(itm);
            }
            _wrap["p"] = _a;

            return _wrap;
        }
    }
}
