namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// What an achievement counts: items collected, quests of a type fulfilled, or entities destroyed.
	/// </summary>
	public enum AchievementType
	{
		Collect,
		Fulfill,
		Destroy
	}
}
