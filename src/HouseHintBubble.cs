/*
 * Shows the product icon, the scaled output count and the bonus percent for the first recipe of
 * the producer behind an entity view, and refreshes them while the camera drag moves over cells.
 * Set subscribes to the camera's drag events only when the view holds a producer with at least one
 * recipe. OnDragCellProgress then recomputes the same data at each step. Hide or OnDragEnd removes
 * both handlers.
 */
using UnityEngine.UI;
using UnityEngine;
using Mimenia.SDK.Entities;

public class HouseHintBubble : Bubble {
	[SerializeField]
	Image icon;
	[SerializeField]
	Text textProfit;
	[SerializeField]
	Text textBonus;

	EntityView entityView;

	public void Set( EntityView entityView) {
		// Unsubscribing first stops repeated Set calls from stacking duplicate handlers.
		GameCamera.instance.onDragEnd -= OnDragEnd;
		GameCamera.instance.onDragCellProgress -= OnDragCellProgress;

		this.entityView = entityView;

		var job = entityView.Entity.GetData<ComponentJobQueueData>();
		if(job == null)
			return;
		var house = job.Entity as EntityProducer;
		if(house == null || job.Settings.RecipeList.Count < 1) {
			gameObject.SetActive(false);
			return;
		}
        GameCamera.instance.onDragEnd += OnDragEnd;
        GameCamera.instance.onDragCellProgress += OnDragCellProgress;

        var recipe = job.Settings.RecipeList[0];

		var bonusDictionary = house.GetBonusKoef();
		SetHouseInfo(new EntityDrop(recipe), bonusDictionary);
	}

	/// <summary>
	/// Hides and returns false once the job data, producer or recipes are gone; otherwise it
	/// refreshes and returns true.
	/// </summary>
	bool OnDragCellProgress() {
		if(entityView == null){
			Hide();
			return false;
		}
		var job = entityView.Entity.GetData<ComponentJobQueueData>();
		if(job == null) {
			Hide();
			return false;
		}
		var house = job.Entity as EntityProducer;
		if(house == null || job.Settings.RecipeList.Count < 1) {
			Hide();
			return false;
		}

		var recipe = job.Settings.RecipeList[0];
		var bonusDictionary = house.GetBonusKoef();
		SetHouseInfo(new EntityDrop(recipe), bonusDictionary);

		return true;
	}




	public void SetHouseInfo(EntityDrop drop, System.Collections.Generic.Dictionary<ItemData, float> dropCountKoefs) {
		var itemCount = drop.Count;
		icon.sprite = drop.AsItem.icon;

		if(dropCountKoefs != null) {

			// Example: a count of 4 with multiplier 1.5 shows 6 and "+50%". An item missing from
			// the dictionary uses 1, which shows "+0%".
			var countMultiplier = dropCountKoefs.GetOrDefault(drop.AsItem, 1f);
			itemCount = Mathf.RoundToInt(itemCount * countMultiplier);

			textProfit.text = itemCount.ToString();
			textBonus.text   = BonusText(countMultiplier - 1);
			icon.sprite = drop.AsItem.icon;
		} else {
			textProfit.text = itemCount.ToString();
			textBonus.text = BonusText(0);
		}
	}

	void Hide() {
		if(GameCamera.instance != null) {
			GameCamera.instance.onDragEnd -= OnDragEnd;
			GameCamera.instance.onDragCellProgress -= OnDragCellProgress;
		}
		gameObject.SetActive(false);
	}

	void OnDragEnd() {
		GameCamera.instance.onDragEnd -= OnDragEnd;
		GameCamera.instance.onDragCellProgress -= OnDragCellProgress;

		// The handlers are removed before this check, so a destroyed bubble still stops listening.
		if(this == null || Owner == null)
			return;
		Bubbles.Hide(Owner);
	}

	public string BonusText(float bonus) {
		return "+" + Mathf.RoundToInt(bonus * 100) + "%";
	}
}
