using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Tools
{
    /// <summary>
    /// Game time in whole seconds. It starts at the Unix time of the first use (so times stored in
    /// saves stay comparable between sessions) and moves with the frame loop (unscaled: a time scale
    /// of 0 does not stop it). Timers subscribed per
    /// owner fire once, on the first frame at or past their time.
    /// </summary>
    public static class Clocks
    {
        private class Timer
        {
            public long At;
            public Action Callback;
        }

        private static readonly long startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        private static readonly Dictionary<object, Timer> timers = new Dictionary<object, Timer>();
        private static long totalBase, totalBaseTime;
        private static ClocksUpdater updater;

        public static long time => startTime + (long)UnityEngine.Time.unscaledTime;

        /// <summary>
        /// Seconds played over all sessions; the save sets it on load and it grows with time from there.
        /// </summary>
        public static long totalTimeInGame
        {
            get { return totalBase + (time - totalBaseTime); }
            set
            {
                totalBase = value;
                totalBaseTime = time;
            }
        }

        /// <summary>
        /// One timer per owner: a second subscription replaces the first.
        /// </summary>
        public static void Subscribe(object _owner, long _time, Action _callback)
        {
            timers[_owner] = new Timer { At = _time, Callback = _callback };
            Updater();
        }

        public static void Unsubscribe(object _owner)
        {
            timers.Remove(_owner);
        }

        public static bool IsSubscribed(object _owner)
        {
            return timers.ContainsKey(_owner);
        }

        /// <summary>
        /// Runs a coroutine that does not belong to any scene object.
        /// </summary>
        public static Coroutine Coroutine(IEnumerator _routine)
        {
            return Updater().StartCoroutine(_routine);
        }

        /// <summary>
        /// "h:mm:ss", or "m:ss" under an hour; negative times show as 0:00.
        /// </summary>
        public static string SecToTime(long _seconds)
        {
            int[] parts = SecToArray(_seconds);
            return parts[0] > 0
                ? string.Format("{0}:{1:00}:{2:00}", parts[0], parts[1], parts[2])
                : string.Format("{0}:{1:00}", parts[1], parts[2]);
        }

        /// <summary>
        /// Hours, minutes and seconds.
        /// </summary>
        public static int[] SecToArray(long _seconds)
        {
            if (_seconds < 0)
                _seconds = 0;
            return new[] { (int)(_seconds / 3600), (int)(_seconds / 60 % 60), (int)(_seconds % 60) };
        }

        private static ClocksUpdater Updater()
        {
            if (updater == null)
            {
                var go = new GameObject("Clocks");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<ClocksUpdater>();
            }
            return updater;
        }

        /// <summary>
        /// Fires the due timers; each is removed before its callback, so the callback may subscribe again.
        /// </summary>
        internal static void Update()
        {
            if (timers.Count == 0)
                return;
            long now = time;
            var due = new List<KeyValuePair<object, Timer>>();
            foreach (var pair in timers)
                if (pair.Value.At <= now)
                    due.Add(pair);
            foreach (var pair in due)
            {
                Timer current;
                if (!timers.TryGetValue(pair.Key, out current) || current != pair.Value)
                    continue;
                timers.Remove(pair.Key);
                pair.Value.Callback?.Invoke();
            }
        }
    }

    /// <summary>
    /// The scene object that gives Clocks its frame updates and coroutines.
    /// </summary>
    internal class ClocksUpdater : MonoBehaviour
    {
        private void Update()
        {
            Clocks.Update();
        }
    }
}
