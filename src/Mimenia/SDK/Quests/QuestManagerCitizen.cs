namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// The citizens' quests of one player.
	/// </summary>
	public class QuestManagerCitizen : QuestManagerBasic
	{
		public const string NameShort = "qc";
		public const string NameFull = "CitizenQuests";

		/// <summary> Seconds between citizens taking a new quest, of the player's level "L". </summary>
		public Expression QuestWaitTime = new Expression("60");

		/// <summary> Drops a quest unfinished: nothing is taken, and a premade one may be given again. </summary>
		public void forceReject(QuestInfo _quest)
		{
			completedPremades.Remove(_quest.id);
			Remove(_quest);
		}

		public void ResetCompletionFlag(string _complexID)
		{
			completedPremades.Remove(_complexID);
		}
	}
}
