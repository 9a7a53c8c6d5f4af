using System;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Base of the player's quest managers (citizen and train quests).
	/// </summary>
	public abstract class QuestManagerBasic : PlayerStored
	{
		/// <summary>
		/// Raised with the type of every quest action done (achievements count them).
		/// </summary>
		public static Action<QuestType> OnCompleteQuestType;
	}
}
