/*
 * Maps achievement keys to platform achievement ids through a private dictionary that holds one
 * placeholder entry.
 */
using System.Collections.Generic;

namespace Mimenia.SDK.SocialPlatforms
{
	public static class SocialPlatformsParameters
	{
		private static readonly Dictionary<string, string> achievementsDictionary = new Dictionary<string, string>
		{
			//dictionary for achievement test
			{string.Empty, string.Empty},
		};

		private const string ACH_TEST_ID = "";
        
		public const string ACHIEVEMENT_TEST_KEY = "";
		public const string LEADERBOARD_ID = "";

		/// <summary>
		/// Returns the mapped id. When the key is absent it returns null, because TryGetValue
		/// overwrites result with default. A null key throws.
		/// </summary>
		public static string GetAchievementIdByKey (string achievementKey)
		{
			string result = string.Empty;
			achievementsDictionary.TryGetValue(achievementKey,out result);
			return result;
		}

	}
}
