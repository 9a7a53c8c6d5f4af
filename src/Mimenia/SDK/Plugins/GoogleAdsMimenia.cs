/*
 * Google Mobile Ads implementation of the rewarded-video provider, limiting shows with a pool that
 * refills one slot per cooldown period up to the pool size. Start initializes the SDK, subscribes
 * to the rewarded-video events, schedules an ad load and registers the pool state in player save
 * data under "ads". A show request keeps one pending callback. HandleShowResult, reached from the
 * reward, close, leave-application and load-failure events, reports to that callback, spends a
 * slot on success and schedules the next load.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Config;
using UnityEngine;
using System.Collections;
using Mimenia.SDK;

namespace Mimenia.SDK.Plugins
{
    public class GoogleAdsMimenia : AdsMimenia
    {

        static int currentPoolSize
        {
            get
            {
                // The read value is the stored count plus one slot per full cooldown since
                // lastShow, capped at PoolSize. For example, stored 1, cooldown 60 and 150 elapsed
                // give 1 + 2 = 3, which a pool size of 2 caps to 2.
                var poolOffset = Mathf.FloorToInt(((Clocks.time - lastShow)) / (float)instance.CoolDownTime);
                var pSize = _currentPoolSize + poolOffset;
                return Math.Min(pSize, instance.PoolSize);
            }
            set
            {
                _currentPoolSize = value;
                // Setting the count moves lastShow forward by whole cooldowns and keeps the
                // partial remainder, so refill progress is not lost. With 150 elapsed and a
                // cooldown of 60, lastShow ends 30 before now.
                var timeOffset = (Clocks.time - lastShow) % instance.CoolDownTime;
                lastShow = Clocks.time - timeOffset;
            }
        }
        RewardBasedVideoAd rewardBasedVideo;
        private static long lastShow = 0;



        void Awake()
        {
            // A component that finds any AdsMimenia instance already set removes itself, so only
            // the first one receives ad events.
            if (instance != null)
            {
                Destroy(this);
                return;
            }
            instance = this;
        }

        static int _currentPoolSize;

        /// <summary>
        /// Minimum Player.Current.level before a video counts as ready.
        /// </summary>
        public int MinLevel = 5;
        private void Start()
        {

            MobileAds.Initialize(BundleManager.GoogleAdsID);
            // Must run before RequestVideo, since it fetches the shared RewardBasedVideoAd that
            // the load uses.
            SubscribeEvents();

            RequestVideo();

            PlayerData.SerializationSubscribe<JsonObject>("ads", Serialize, Deserialize, false);
        }

        

        private void OnDestroy()
        {
            UnsubscribeEvents();
        }
        Coroutine videoRequestRoutine;
        private void RequestVideo()
        {
            this.StartCoroutine(RequestRewardBasedVideo(), ref videoRequestRoutine);
        }


        /// <summary>
        /// Static and shared by all instances; it holds the callback of the show still awaiting a
        /// result.
        /// </summary>
        static AdsMimenia.onAdsShowCompleteFull OnAdsShowComplete = null;
        

        System.Collections.IEnumerator RequestRewardBasedVideo()
        {
            // Every load waits five seconds, including the reload scheduled after each show result
            // or load failure.
            yield return new WaitForSeconds(5f);
            rewardBasedVideo.LoadAd(CreateAdRequest(), BundleManager.GoogleAdUnitId);
        }

        AdRequest CreateAdRequest()
        {
            AdRequest.Builder builder = new AdRequest.Builder();
            var words = BundleManager.AdsKeywords;
            if (words != null)
            {
                for (int i = words.Length - 1; i >= 0; i--)
                    builder.Keywords.Add(words[i]);
            }

            return builder.Build();
        }

        protected override bool rewardVideoReady()
        {
            // A video is ready only for an active current player at MinLevel or above, with a
            // loaded video and at least one slot left in the pool.
            if (AdsMimenia.instance == null) return false;
            if (Player.Current == null) return false;
            if (!Player.Active.IsCurrent())
                return false;
            if (Player.Current.level < MinLevel)
                return false;

            if (!rewardBasedVideo.IsLoaded())
                return false;

            if (currentPoolSize <= 0)
                return false;

            return true;
        }

        protected override void showRewardVideo(onAdsShowCompleteFull pOnAdsShowComplete, string _actionID)
        {

            base.showRewardVideo(pOnAdsShowComplete, _actionID);
            // Only one pending callback is held; a second show before a result replaces it. It is
            // held before the check, so a show with no video loaded reports its failure to it.
            OnAdsShowComplete = pOnAdsShowComplete;
            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();

            }
            else
                HandleShowResult(false, null, 0);
        }

        /// <summary>
        /// Success spends a slot through the setter, which also realigns the refill clock. The
        /// pending callback receives lastAction and is then cleared, so when a close follows a
        /// reward the second call only schedules another load.
        /// </summary>
        private void HandleShowResult(bool isOk, string _type, double _value)
        {
            if(isOk)
                currentPoolSize--;
            
            if (OnAdsShowComplete != null)
                OnAdsShowComplete.Invoke(isOk, _type, _value, lastAction);
            OnAdsShowComplete = null;

            RequestVideo();
        }

        #region RewardBasedVideo callback handlers

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
        }

        private void HandleRewardBasedVideoFailedToLoad(
            object sender, AdFailedToLoadEventArgs args)
        {
            // A failed load with no show pending reports to nobody and only schedules a retry.
            HandleShowResult(false, args.Message, 0);
        }

        private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
        }

        private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            HandleShowResult(false, args.ToString(), 0);
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            HandleShowResult(true, args.Type, args.Amount);
        }

        private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            HandleShowResult(false, args.ToString(), 0);
        }

        #endregion

        private void SubscribeEvents()
        {
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }
        private void UnsubscribeEvents()
        {
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
        }

        JsonObject Serialize(Player _player)
        {
            JsonObject res = new JsonObject();
            res.Add("last", lastShow);
            res.Add("pool", _currentPoolSize);
            return res;
        }
        void Deserialize(Player _player, JsonObject _data)
        {
            // The defaults are the current time and a full pool. Saved values replace them when
            // present, and a read error is swallowed, keeping whatever was set before it.
            lastShow = Clocks.time;
            _currentPoolSize = PoolSize;
            try
            {
                if (_data != null)
                {
                    if (_data.ContainsKey("last"))
                        lastShow = JSONHelper.Get<long>(_data, "last", Clocks.time);
                    if (_data.ContainsKey("pool"))
                        _currentPoolSize = JSONHelper.Get<int>(_data, "pool", PoolSize);
                }
            }
            catch
            {

            }
            // This self-assignment runs the getter and then the setter, folding refills earned
            // since the saved lastShow into the stored count and aligning lastShow to the partial
            // cooldown.
            currentPoolSize = currentPoolSize;
        }
    }
}
