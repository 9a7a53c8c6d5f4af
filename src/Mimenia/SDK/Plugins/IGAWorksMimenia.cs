/*
 * Drives a marketing plugin through IgawBinding, but only in builds whose bundle identifier
 * contains "_kor"; other builds destroy the object at once. The first instance initializes the
 * plugin in Awake. Start then sets the user, wires the coupon, deep link and popup callbacks, and
 * waits in a coroutine before showing a popup. The static helpers do nothing without an active
 * instance, so game code can call them in any build.
 */
using UnityEngine;
using System.Collections;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.IAP;
using IgaworksUnityAOS;
using IgawBinding = IgaworksUnityAOS.IgaworksUnityPluginAOS;


namespace Mimenia.SDK.Plugins
{
	public class IGAWorksMimenia : MonoBehaviour
	{
		static IGAWorksMimenia instance;


        /// <summary>
        /// True only while an instance exists and its game object is active; every static entry
        /// point checks it first.
        /// </summary>
        static bool working
        { 
            get
            { 
                if (instance == null)
                    return false;
                if (instance.gameObject == null)
                    return false;
                return instance.gameObject.activeSelf; 
            }
        }

		void Awake()
		{

            // This check comes before the singleton test, so in other builds no instance is ever
            // set and working stays false.
            if (!CurrentBundle.identifier.Contains("_kor"))
            {
                Destroy (gameObject);
                return;
            }
            
            if (instance == null)
			{
				instance = this;
				IgawBinding.InitPlugin ();
                IgawBinding.Common.startApplication ();


                #region LevelUp event

                // Unsubscribed in OnDestroy, or once the player passes level 3.
                Player.OnLevelUp += OnLevelUp;

                #endregion


			}
			else
			{
				Destroy (gameObject);
			}
		}

		void Start()
		{
			// Reads Player.Current's IMEI directly, so a player must already exist when Start
			// runs.
			IgawBinding.Common.setUserId (Player.Current.IMEI);
			IgawBinding.LiveOps.initialize ();
			IgawBinding.Common.startSession ();


			IgawBinding.OnSendCouponSucceed = mOnSendCouponSucceed;
			IgawBinding.OnSendCouponFailed = mOnSendCouponFailed;

            IgawBinding.OnReceiveDeeplinkData = mOnReceiveDeeplinkData;

			IgawBinding.LiveOps.setLiveOpsPopupEventListener ();
			IgawBinding.OnLiveOpsCancelPopupBtnClick = mOnLiveOpsPopupCancel;
			IgawBinding.OnLiveOpsPopupClick = mOnLiveOpsPopupClick;
			IgawBinding.LiveOps.requestPopupResource ();

			// Seeds the targeting value with the current purchase count; Buy refreshes it after
			// each purchase.
			IgawBinding.LiveOps.setTargetingData ("purchaseCount", BankAssets.BuyCount);

            IgawBinding.Adbrix.firstTimeExperience ("ContentLoaded");


            StartCoroutine(WaitForWindow());
        }

        void OnDestroy() {
            // A duplicate destroyed in Awake leaves the live instance in place.
            if (instance == this)
            {
                instance = null;
                Player.OnLevelUp -= OnLevelUp;
            }
        }

        System.Collections.IEnumerator WaitForWindow()
        {
            // Waits three seconds, then until every open window is closed, then until a player
            // exists, before showing the popup.
            yield return new WaitForSeconds(3);

            if (GUIElement<WindowBase>.Opened != null)
                while (GUIElement<WindowBase>.Opened.Count > 0)
                    yield return null;

            while (Player.Current == null)
                yield return null;

            ShowPopup();
        }


        void OnApplicationPause(bool pauseStatus) {
            // Pausing ends the plugin session and pauses popups; resuming starts a new session and
            // resumes them.
            if (pauseStatus)
            {
                IgawBinding.Common.endSession ();
                IgawBinding.LiveOps.pause ();
            }
            else
            {
                IgawBinding.Common.startSession ();
                IgawBinding.LiveOps.resume ();
            }
        }

        void OnLevelUp(Player pPlayer) {
            // Reads Player.Current rather than the passed player. The tutorial event fires at
            // level 3, and the handler removes itself at any higher level.
            if (Player.Current.level == 3)
                IgawBinding.Adbrix.firstTimeExperience ("TutorialComplete");

            if (Player.Current.level > 3)
                Player.OnLevelUp -= OnLevelUp;
        }

		public static void ShowPopup()
		{
            if (!working)
                return;
            
			// Popups are shown only from level 3 upward; with no player, nothing happens.
			if(Player.Current != null && Player.Current.level >= 3)
				IgawBinding.LiveOps.showPopUp ("cartooncity");
		}

		private void mOnReceiveDeeplinkData(string deeplink) {
			Debug.Log ("deep link data :::: " + deeplink);
		}

		private void mOnLiveOpsPopupCancel() {
			Debug.Log ("PopupCancel :::: call");
		}

		private void mOnLiveOpsPopupClick() {
			Debug.Log ("PopupClick :::: call");
			// A click closes the current popup and then all remaining ones.
			IgawBinding.LiveOps.destroyPopup ();
			IgawBinding.LiveOps.destroyAllPopups ();
		}


		public static bool showCouponInterface() {
            if (!working)
                return false;
            
			IgawBinding.Coupon.showCouponDialog (true);

			Debug.Log ("Show Coupon interface");

			return true;
		}


		private void mOnSendCouponSucceed(string msg, int itemKey, string itemName, long quantity) {

			// Coupon rewards are matched to inventory items by name, and the quantity is cast from
			// long to int before the item is added.
			Item item = Player.Current.Items.GetItem (itemName);
			if (item == null) {
				Debug.LogError ("Unknown item! [" + itemName + "]");
			} else {
				Player.Current.Items.AddItem (item.id, (int)quantity, null, StatisticTag.COUPON, ProcessMethod.Instant, DisplayType.Normal);
			}

			Debug.Log ("coupon: " + msg + " - " + itemKey + " - " + itemName + " - " + quantity);
		}

		private void mOnSendCouponFailed(string msg) {
			Debug.Log ("coupon fail " + msg);
		}


        static
		public void SetAge(int pVal)
		{
            if (!working)
                return;
            
			try{
				IgawBinding.Adbrix.setAge(pVal);
			} catch(System.Exception e){
				Debug.LogError(e.Message);
			}
		}

        static
		public void SetLevel(int pVal)
		{
            if (!working)
                return;
		}

        static
		public void SetGender(string pVal)
		{
            if (!working)
                return;
            
			try{
				if(!string.IsNullOrEmpty(pVal))
				{
					// Only the first character is checked: "m" or "M" maps to male and any other
					// non-empty value to female, while a null or empty value sets nothing.
					if(pVal[0] == 'm' || pVal[0] == 'M')
						IgawBinding.Adbrix.setGender(IgawBinding.Gender.MALE);
					else
						IgawBinding.Adbrix.setGender(IgawBinding.Gender.FEMALE);
				}
			} catch(System.Exception e){
				Debug.LogError(e.Message);
			}
		}

        static
		public void Buy(string pVal)
		{
            if (!working)
                return;
            
			try{
				// As in the other setters, plugin exceptions are logged rather than thrown.
				IgawBinding.Adbrix.buy(pVal);
				IgawBinding.LiveOps.setTargetingData("purchaseCount", BankAssets.BuyCount);
			} catch(System.Exception e){
				Debug.LogError(e.Message);
			}
		}
	}
}
