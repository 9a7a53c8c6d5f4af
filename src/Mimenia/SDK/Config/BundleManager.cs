/*
 * Scene-held settings that map an app identifier and platform to store, ad and keyword values,
 * exposed through static getters. When no instance is cached, the instance comes from Awake, from
 * deserialization or from FindObjectOfType on first use. The matching bundle entry is looked up
 * once and cached. The getters return an empty string, or null for keywords, when no entry
 * matches.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using UnityEngine;
namespace Mimenia.SDK.Config {
    public class BundleManager : MonoBehaviour, ISerializationCallbackReceiver
    {

        [System.Serializable]
        public class BundleDataSpecs
        {
            public string bundle;
            public PlatformType platform;
            [Header("Store")]
            public string publicMarketKey;
            public string MarketAppID;

            [Header("GoogleADS")]
            public string GoogleAdsID;
            public string GoogleAdUnitId;
            public string GoogleInterstitialId;
            [Tooltip("Ключевые слова через пробел")]
            public string AdsKeywords;
        }

        /// <summary>
        /// Entries are matched by bundle and platform, and the first match wins.
        /// </summary>
        public List<BundleDataSpecs> bundleList = new List<BundleDataSpecs>();

        #region Editor settings

        [SerializeField]
        [Header("Globals")]
        protected string helpEmail;
        [SerializeField]
        [Header("Facebook")]
        protected string facebookLink;
        [SerializeField]
        protected string facebookID;
        [SerializeField]
        protected string postImage;

        #endregion


        /// <summary>
        /// Shared by all instances after the first successful lookup; a failed lookup stays null
        /// and is tried again on the next access.
        /// </summary>
        static BundleDataSpecs _currentBundle;

        static BundleManager _instance = null;

        public static BundleManager instance
        {
            get
            {
                // Unity's overloaded equality also treats a destroyed instance as null, so the
                // search runs again in that case.
                if (_instance == null)
                    _instance = (BundleManager)FindObjectOfType(typeof(BundleManager));
                return _instance;
            }

            private set
            {
                _instance = value;
            }
        }

        public void OnAfterDeserialize()
        {
            // Keeps the first deserialized instance as the singleton when none is cached, even
            // before Awake runs.
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public void OnBeforeSerialize()
        {
        }

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        void Start()
        {
            // Bundle details are logged only when NativeTools.isLegal is false.
            if (!NativeTools.isLegal)
            {
                Debug.Log(CurrentBundle.fullInfo);
            }
        }

        public static BundleDataSpecs currentBundle
        {
            get
            {
                if(_currentBundle == null) {

                    // Both the identifier and the platform must equal the running build's values
                    // from CurrentBundle.
                    _currentBundle = instance.bundleList.Find(b => b.bundle.Equals(CurrentBundle.identifier) && b.platform.Equals(CurrentBundle.platform));

                    // This error is logged on every access while nothing matches, because null is
                    // never cached.
                    if(_currentBundle == null) {
                        Debug.LogError("Bundle setup error!");
                    }
                }
                return _currentBundle;
            }
        }

        public static string publicMarketKey
        {
            get
            {
                var bundle = currentBundle;

                return bundle == null ? string.Empty : bundle.publicMarketKey;
            }
        }

        public static string forumLink
        {
            // Checking currentBundle makes this global value empty when the build has no matching
            // entry, even though the value itself is not per-bundle.
            get
            {
                //Link is equal in bundle
                return currentBundle == null ? string.Empty : instance.facebookLink;
            }
        }

        public static string forumLinkShort
        {
            get
            {
                // Unlike the other getters, this checks only the instance and not a matching
                // bundle.
                return instance == null ? string.Empty : instance.facebookID;
            }
        }

        public static string eMail
        {
            get
            {
                //Email always global now
                return currentBundle == null ? string.Empty : instance.helpEmail;
            }
        }

        public static string PostImage
        {
            get
            {
                //PostImage always global now
                return currentBundle == null ? string.Empty : instance.postImage;
            }
        }

        public static string MarketAppID
        {
            get
            {
                return currentBundle == null ? string.Empty : currentBundle.MarketAppID;
            }
        }

        public static string GoogleAdsID
        {
            get
            {
                var bundle = currentBundle;
                return bundle == null ? string.Empty : bundle.GoogleAdsID;
            }
        }

        public static string GoogleAdUnitId
        {
            get
            {
                var bundle = currentBundle;
                return bundle == null ? string.Empty : bundle.GoogleAdUnitId;
            }
        }

        public static string GoogleInterstitialId
        {
            get
            {
                var bundle = currentBundle;
                return bundle == null ? string.Empty : bundle.GoogleInterstitialId;
            }
        }

        public static string[] AdsKeywords
        {
            get
            {
                var bundle = currentBundle;
                // Splits on single spaces, so two adjacent spaces give an empty entry; for
                // example, "a  b" yields three strings.
                return bundle == null ? null : bundle.AdsKeywords.Split(' ');
            }
        }

        /// <summary>
        /// True when an instance exists and a bundle entry matches the running build.
        /// </summary>
        public static bool isValidID(string bundleID)
        {
            return instance != null && currentBundle !=null;
        }

        public static string AppLink() {
            switch(CurrentBundle.platform) {
                case PlatformType.BAZAAR:
                    return "bazaar://details?id=" + CurrentBundle.identifier;
                case PlatformType.AMAZON:
                    return "amzn://apps/android?p=" + CurrentBundle.identifier;
                case PlatformType.WEB:
                    return forumLink;
                case PlatformType.IOS:
                    return "itms-apps://itunes.apple.com/app/id" + MarketAppID;
                default:
                    return "market://details?id=" + CurrentBundle.identifier;
            }
        }
    }

}
