/*
 * Completes when the static destroy event reports an entity found in the owner's targets, whatever
 * the flag says.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

/// <summary>
/// Срабатывает, как только был уничтожена выбранная сущность
/// </summary>
public class TutorialConditionEntityDestroyed : TutorialCondition
{
    public const string Name = "Conditions/EntityDestroyed";

	protected override void Begin()
	{
		EntityBase.OnEntityDestroy += Destroyed;
	}

	void Destroyed(EntityBase _entityBase, bool _b)
	{
		if (Owner.Targets.Contains(_entityBase))
		{
			Complete();
		}
	}
	protected override void End()
	{
		EntityBase.OnEntityDestroy -= Destroyed;
	}
}
