/*
 * Completes when any targeted citizen raises its sold event. Begin keeps only the targets that are
 * citizens and subscribes to each; End unsubscribes them. No targets, or no citizens among them,
 * logs an error and completes at once.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tutorial;
using UnityEngine;
/// <summary>
/// Срабатывает при выполнении квеста определённым жителем
/// </summary>
public class TutorialConditionCitizenQuestDone : TutorialCondition
{
    public const string Name = "Conditions/QuestDoneNPC";
	List<EntityCitizen> citizens;
    
	protected override void Begin()
	{
		if (Owner.Targets.Count==0)
		{
			Debug.LogError("No targets selected. Can't select a quest");
			Complete();
			return;
		}

	    citizens = new List<EntityCitizen>();
		// Targets that are not EntityCitizen are dropped from the list.
		for (var i = Owner.Targets.Count-1; i >= 0; i--)
		{
			var target = Owner.Targets[i] as EntityCitizen;
			if (target != null)
			{
				citizens.Add(target);
			}
		}
		if (citizens.Count == 0)
		{
			Debug.LogError("No customers selected! Aborting!");
			Complete();
			return;
		}
        
        foreach (var customer in citizens)
		{
			customer.OnSold += citizen_OnSold;
		}
	}

	/// <summary>
	/// Which citizen and which quest fired are ignored.
	/// </summary>
	void citizen_OnSold(EntityCitizen arg1, QuestInfo arg2)
	{
        Complete();
	}


	protected override void End()
	{
		
		// An early exit of Begin leaves the list null.
		if (citizens != null)
		{
			foreach (var customer in citizens)
			{
				customer.OnSold -= citizen_OnSold;
			}
		}
		citizens = null;
	}
}
