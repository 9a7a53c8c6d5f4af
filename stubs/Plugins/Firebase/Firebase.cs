// Stand-in for the Firebase Unity SDK parts that src calls: Firebase.Analytics (events are traced through Debug.Log, as there is
// no analytics backend here) and Firebase.Functions (callable functions; with no backend to reach, a call completes with no data).
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public string Name { get; private set; }
		public object Value { get; private set; }

		public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
		public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
	}

	public static class FirebaseAnalytics
	{
		public const string EventLevelUp = "level_up";
		public const string EventEcommercePurchase = "ecommerce_purchase";
		public const string ParameterLevel = "level";
		public const string ParameterValue = "value";
		public const string ParameterCurrency = "currency";
		public const string ParameterContentType = "content_type";
		public const string ParameterPrice = "price";

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			var text = new System.Text.StringBuilder("FirebaseAnalytics ").Append(name);
			foreach (Parameter p in parameters) text.Append(' ').Append(p.Name).Append('=').Append(p.Value);
			Debug.Log(text.ToString());
		}
	}
}

namespace Firebase.Functions
{
	public class HttpsCallableResult
	{
		public object Data { get; private set; }

		internal HttpsCallableResult(object data) { Data = data; }
	}

	public class HttpsCallableReference
	{
		public string Name { get; private set; }

		internal HttpsCallableReference(string name) { Name = name; }

		// No Cloud Functions backend is reachable from here: the call answers with no data.
		public Task<HttpsCallableResult> CallAsync(object data)
		{
			Debug.Log("FirebaseFunctions: no backend for callable " + Name);
			return Task.FromResult(new HttpsCallableResult(null));
		}
	}

	public class FirebaseFunctions
	{
		public static FirebaseFunctions DefaultInstance { get; } = new FirebaseFunctions();

		public HttpsCallableReference GetHttpsCallable(string name) { return new HttpsCallableReference(name); }
	}
}
