/*
 * Routes static Purchase calls to the single registered store implementation, and logs an error if
 * none is registered yet.
 */
using UnityEngine;




namespace Mimenia.SDK.IAP
{
	public abstract class IAPWrapper : MonoBehaviour
	{
		protected static IAPWrapper Instance;

		public static void Purchase(string pBundle)
		{
			if(Instance != null)
				Instance.Buy(pBundle);
			else
				Debug.LogError("Store not initialized ");
		}

		public abstract void Buy(string pBundle);
	}
}
