namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// The train quests of one player.
	/// </summary>
	public class QuestManagerTrain : QuestManagerBasic
	{
		public const string NameShort = "qt";
		public const string NameFull = "TrainQuests";
	}
}
