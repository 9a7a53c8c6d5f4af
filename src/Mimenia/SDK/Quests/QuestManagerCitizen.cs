namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// The citizens' quests of one player.
	/// </summary>
	public class QuestManagerCitizen : QuestManagerBasic
	{
		public const string NameShort = "qc";
		public const string NameFull = "CitizenQuests";

		public void ResetCompletionFlag(string _complexID)
		{
			completedPremades.Remove(_complexID);
		}
	}
}
