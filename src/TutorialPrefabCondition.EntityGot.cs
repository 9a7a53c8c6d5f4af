/*
 * Completes once the player owns enough entities of the given data. Begin counts them at once; if
 * there are too few, it waits for the global built event.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialConditionEntityGot : TutorialCondition
{
	public const string Name = "Conditions/EntityGot";

	public EntityData Entity;

	[Tooltip("Необходимое минимальное количество сущностей данного вида для продолжения. Строящиеся не включены в расчёт")]
	public int Count = 1;

	[Tooltip("Включать ли ещё не достроенные здания в расчёт?")]
	public bool IncludeNotComplete = false;
	
	protected override void Begin()
	{
		var entities = Player.Current.Entities.GetEntities(Entity);
		var fit = 0;
		for (var i = entities.Count-1; i >= 0; i--)
		{
			// Builders are counted only with IncludeNotComplete; with Count 2, one finished entity
			// and one builder give fit 1 without the flag and 2 with it.
			if (!IncludeNotComplete && entities[i] is EntityBuilder)
			{
				continue;
			}
			fit++;
		}

		if (fit >= Count)
		{
			Complete();
		}
		else
		{
			EntityBuilder.OnGlobalBuilt += OnBuilt;
		}
	}

	protected override void End()
	{
		EntityBuilder.OnGlobalBuilt -= OnBuilt;
	}

	void OnBuilt(EntityBase _entityBase, bool _isBuilt)
	{
		// A single built entity whose data matches completes the step, with no recount against
		// Count.
		if (_isBuilt && _entityBase.EntityData==Entity)
		{
			Complete();
		}
	}
}
