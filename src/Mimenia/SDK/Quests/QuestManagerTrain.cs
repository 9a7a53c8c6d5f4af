using System.Collections.Generic;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// The train quests of one player.
	/// </summary>
	public class QuestManagerTrain : QuestManagerBasic
	{
		public const string NameShort = "qt";
		public const string NameFull = "TrainQuests";

		/// <summary>
		/// The first premade quest not done yet, with all its tasks; null when all are done.
		/// </summary>
		public QuestInfo GotPremade(List<TaskData.PremadeQuest> _premades)
		{
			foreach (TaskData.PremadeQuest premade in _premades)
			{
				if (completedPremades.Contains(premade.ComplexID))
					continue;
				var quest = new QuestInfo { id = premade.ComplexID, complex = QuestComplexity.Premade };
				foreach (Item item in premade.Tasks)
					quest.tasks.Add(new QuestTask(new Item(item)));
				foreach (Item item in premade.Reward)
					quest.rewards.Add(new QuestReward { itemID = item.id, itemCount = item.Count });
				return quest;
			}
			return null;
		}

		/// <summary>
		/// _count quests, one per wagon. With _usePremade the next premade quest comes first, one of its tasks per
		/// quest and its reward on the first; the others are generated as GenerateQuest does.
		/// </summary>
		public List<QuestInfo> GenerateQuestMulti(TaskData _generator, int _count, bool _usePremade)
		{
			var result = new List<QuestInfo>();
			QuestInfo premade = _usePremade ? GotPremade(_generator.PremadeQuests) : null;
			for (int i = 0; i < _count; i++)
			{
				if (premade != null && i < premade.tasks.Count)
				{
					var part = new QuestInfo { id = premade.id, complex = premade.complex };
					part.tasks.Add(premade.tasks[i]);
					if (i == 0)
						part.rewards.AddRange(premade.rewards);
					result.Add(part);
				}
				else
				{
					result.Add(GenerateQuest(_generator));
				}
			}
			return result;
		}
	}
}
