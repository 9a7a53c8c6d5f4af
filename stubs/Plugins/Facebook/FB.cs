// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB) as far as src calls it: app-event logging of purchases, traced
// through Debug.Log since there is no Facebook backend here.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.LogPurchase " + logPurchase + " " + currency);
		}
	}
}
