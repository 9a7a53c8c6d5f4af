// Stand-in for the Tapjoy Unity plugin (TapjoyUnity.Tapjoy, TJPlacement) as far as src calls it. The offer wall's service is
// not reached: the SDK counts as connected from the start, a placement has its content ready once requested, and showing
// it only records that it was shown. The currency balance stays 0: only a test's own call (Tapjoy.Earn, this stand-in's
// own member) adds to it, as an offer completed on the wall would; a balance request then reports it.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnEarnedCurrency;

		const string CurrencyName = "Gems";
		static int balance;
		static int userLevel = -1;

		public static bool IsConnected { get { return true; } }

		public static void SetUserLevel(int level) { userLevel = level; }

		public static void GetCurrencyBalance()
		{
			OnGetCurrencyBalanceResponse?.Invoke(CurrencyName, balance);
		}

		public static void SpendCurrency(int amount) { balance = Math.Max(0, balance - amount); }

		/// <summary>This stand-in's own member, for tests only: an offer of the wall is completed for the amount.</summary>
		public static void Earn(int amount) { balance += amount; }
	}

	public class TJPlacement
	{
		/// <summary>This stand-in's own record: the name of the placement whose content was shown last.</summary>
		public static string LastShown { get; private set; }

		readonly string placementName;
		bool contentReady;

		TJPlacement(string name) { placementName = name; }

		public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

		public void RequestContent() { contentReady = true; }

		public bool IsContentReady() { return contentReady; }

		/// <summary>Showing uses up the content that was ready.</summary>
		public void ShowContent()
		{
			if (!contentReady) return;
			contentReady = false;
			LastShown = placementName;
		}
	}
}
