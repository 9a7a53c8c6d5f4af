/*
 * Completes when the collected entity reported by the static collect event is one of the owner's
 * targets.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

/// <summary>
/// Срабатывает, как только выбранная сущность была полностью сброшена со стола
/// </summary>
public class TutorialConditionEntityCollected : TutorialCondition
{
    public const string Name = "Conditions/OnEntityCollected";

	protected override void Begin()
	{
		EntityCollectable.OnCollected += Collected;
	}

	protected override void End()
	{
		EntityCollectable.OnCollected -= Collected;
	}

	void Collected(EntityCollectable _entityCollectable)
	{
		foreach (var t in Owner.Targets)
		{
			// Collected entities that are not among the targets are skipped.
			if (t != _entityCollectable)
			{
				continue;
			}
			Complete();
			return;
		}
	}
}
