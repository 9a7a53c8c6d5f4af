/*
 * Passes a resource flow event's direction, currency, amount, item type and id straight to
 * GA_Wrapper.
 */
using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
	public static class GA_Resource
	{
		public static void NewEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) 
		{
			GA_Wrapper.AddResourceEvent(flowType, currency, amount, itemType, itemId);
		}
	}
}
