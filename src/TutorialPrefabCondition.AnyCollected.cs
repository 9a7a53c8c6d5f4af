/*
 * Completes as soon as any global item update reports a positive count for an item other than the
 * experience item.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;
public class TutorialConditionAnyCollected : TutorialCondition
{
    public const string Name = "Conditions/AnyItemCollected";

	protected override void Begin()
	{
		PlayerItems.ItemUpdatedEventEndGlobal += PlayerItems_ItemUpdatedEventEndGlobal;
	}

	void PlayerItems_ItemUpdatedEventEndGlobal(Player player, int pId, int pCount, GameObject visualObj, DisplayType type, bool isFirstTime)
	{
		// Zero or negative counts and experience gains never complete the step.
		if (pCount > 0 && pId!=ItemDatabase.instance.expId)
		{
			Complete();
		}
	}

	protected override void End()
	{
		PlayerItems.ItemUpdatedEventEndGlobal -= PlayerItems_ItemUpdatedEventEndGlobal;
	}
}
