using Mimenia.SDK.GUI;

/// <summary>
/// The window of the Facebook quests (UISuperFriendlyButton, one a quest).
/// </summary>
public class UISuperFriendly : WindowBase
{
	/// <summary>
	/// The number of the last quest done: quests up to it show as done.
	/// </summary>
	public static int QuestStage;
}
