using System.Collections.Generic;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// The train quests of one player: the premade quests (TaskData.PremadeQuests, by ComplexID) already done,
	/// which are not given again until their flag is reset.
	/// </summary>
	public class QuestManagerTrain : QuestManagerBasic
	{
		public const string NameShort = "qt";
		public const string NameFull = "TrainQuests";

		private readonly HashSet<string> completedPremades = new HashSet<string>();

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
