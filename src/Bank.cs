/*
 * Sends a purchase request for a virtual good to the SDK's in-app purchase wrapper, keyed by the
 * good's tag; a null good only logs an error.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.IAP;

public class Bank : MonoBehaviour
{
	public static void Buy(VirtualGood bundle)
	{
		if (bundle == null)
		{			
			UnityEngine.Debug.LogError("Bundle do not exists");
			return;
		}			
		Mimenia.SDK.IAP.IAPWrapper.Purchase(bundle.tag);
	}
}
