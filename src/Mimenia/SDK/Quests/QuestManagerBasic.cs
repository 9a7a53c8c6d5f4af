using System;
using System.Collections.Generic;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Base of the player's quest managers (citizen and train quests): the premade quests (TaskData.PremadeQuests,
	/// by ComplexID) already done, which are not given again until their flag is reset.
	/// </summary>
	public abstract class QuestManagerBasic : PlayerStored
	{
		/// <summary>
		/// Raised with the type of every quest action done (achievements count them).
		/// </summary>
		public static Action<QuestType> OnCompleteQuestType;

		protected readonly HashSet<string> completedPremades = new HashSet<string>();

		public override JsonObject Serialize()
		{
			JsonArray done = new JsonArray(completedPremades.Count);
			foreach (string id in completedPremades)
			{
				done.Add(id);
			}
			return new JsonObject { { "p", done } };
		}

		public override void Deserialize(JsonObject _data)
		{
			completedPremades.Clear();
			if (_data == null)
			{
				return;
			}
			foreach (object id in _data.Get<JsonArray>("p", new JsonArray()))
			{
				completedPremades.Add((string)id);
			}
		}
	}
}
