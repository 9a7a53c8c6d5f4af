// Stand-in for the Tapjoy Unity plugin (TapjoyUnity.Tapjoy, TJPlacement) as far as src calls it. Nothing connects to the Tapjoy
// service here, so the SDK stays disconnected: balance requests fail, and placements never get content to show.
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

		static bool connected;
		static int userLevel = -1;

		public static bool IsConnected { get { return connected; } }

		public static void SetUserLevel(int level) { userLevel = level; }

		public static void GetCurrencyBalance()
		{
			if (!connected && OnGetCurrencyBalanceResponseFailure != null)
				OnGetCurrencyBalanceResponseFailure("Tapjoy is not connected");
		}

		// Spending needs the service; while disconnected nothing is spent.
		public static void SpendCurrency(int amount) { }
	}

	public class TJPlacement
	{
		readonly string placementName;
		bool contentReady;

		TJPlacement(string name) { placementName = name; }

		public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

		// Content comes from the Tapjoy service; while disconnected a request gets none.
		public void RequestContent() { }

		public bool IsContentReady() { return contentReady; }

		// Showing uses up the content that was ready.
		public void ShowContent() { contentReady = false; }
	}
}
