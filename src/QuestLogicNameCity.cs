/*
 * Completes when the city billboard no longer has its default name, checking once at start and
 * then on every name change event.
 */
using Mimenia.SDK;

public class QuestLogicNameCity : QuestLogic
{
	public const string Name = "Quests/NameCity";

	public const string Description = "Требуется переименовать город для засчитывания задания";

	protected override void OnStart()
	{
		if (IsConditionsComplete())
		{
			Complete();
		}
		else
		{
			CityBillboard.OnNameChanged += CheckNameChanged;
		}
	}

	protected override void OnEnd()
	{
		CityBillboard.OnNameChanged -= CheckNameChanged;
	}

	private bool IsConditionsComplete()
	{
		return !CityBillboard.IsDefaultName;
	}

	/// <summary>
	/// The new name itself is not used; the billboard's default-name flag decides completion.
	/// </summary>
	private void CheckNameChanged(string _name)
	{
		onProgressUpdate.Execute();
		if (IsConditionsComplete())
		{
			Complete();
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, "QuestNameCity".Localize(), IsConditionsComplete());
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntity("Billboard"), _scaleUp: true);
	}
}
