/*
 * Reports progression events through GA_Wrapper. The six public overloads cover one to three
 * progression levels, with or without a score. Each fills the unused levels with null before
 * calling one private helper.
 */
using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
	public static class GA_Progression
	{
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01)
		{
			CreateEvent(progressionStatus, progression01, null, null, null);
		}
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			CreateEvent(progressionStatus, progression01, progression02, null, null);
		}
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
		{
			CreateEvent(progressionStatus, progression01, progression02, progression03, null);
		}
		/// <summary>
		/// An int third argument selects this score overload rather than the two-level string
		/// overload.
		/// </summary>
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, int score)
		{
			CreateEvent(progressionStatus, progression01, null, null, score);
		}
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
		{
			CreateEvent(progressionStatus, progression01, progression02, null, score);
		}
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			CreateEvent(progressionStatus, progression01, progression02, progression03, score);
		}
		/// <summary>
		/// Only a null score selects the call without a score, so a score of 0 is still sent. For
		/// example, NewEvent(status, "w1", 0) reaches AddProgressionEventWithScore with
		/// progression02 and progression03 null.
		/// </summary>
		private static void CreateEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int? score)
		{
			if (score.HasValue)
				GA_Wrapper.AddProgressionEventWithScore(progressionStatus, progression01, progression02, progression03, score.Value);
			else
				GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02, progression03);
		}
	}
}
