/*
 * Completes a tutorial stage once the current player holds at least Count of ItemData, tested by
 * whether that amount could be removed. Begin subscribes to the global item update before
 * checking, and each update rechecks while the active player is the current one.
 */
using UnityEngine;

using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
using Mimenia.SDK.Items;


public class TutorialConditionsOnItemCollected : TutorialCondition {

    public const string Name = "Conditions/ItemCollected";

    public ItemData ItemData;


    [Tooltip("Необходимое минимальное количество айтмов данного вида для продолжения")]
    public int Count = 1;

    protected override void Begin()
    {
        PlayerItems.ItemUpdatedEventEndGlobal += PlayerItems_ItemUpdatedEventEndGlobal;
		if(Player.Current.Items.CanRemoveItem (new Item(ItemData, Count))) {
			Complete();
		}
    }

	void PlayerItems_ItemUpdatedEventEndGlobal (Player _player, int pId, int pCount, GameObject _object, DisplayType _type, bool _isFirstTime) {
		// The check reads Player.Active and Player.Current instead of the event's player argument.
		if (Player.Active.IsCurrent() && 
			Player.Current.Items.CanRemoveItem(new Item(ItemData, Count))
		) {
			Complete ();
		}
	}

	protected override void End(){
		PlayerItems.ItemUpdatedEventEndGlobal -= PlayerItems_ItemUpdatedEventEndGlobal;
	}
}
