/*
 * Mutable static social platform and leaderboard identifiers, empty by default.
 */
namespace Mimenia.SDK.SocialPlatforms
{
	public static class SocialConfig
	{
		public static string SOCIAL_ID = string.Empty;
		public static string LEADERBOARD_ID = string.Empty;

	}
}
