/*
 * Fills one day's reward tile in a daily-bonus strip. Show hides the tile when its x position
 * falls outside the UIDailyBonus borders. Only for a visible tile does it look up that day's
 * bonus, choose gems when positive or else coins, and pass the result to Init for the text, icon
 * and highlights.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class DayItemPrefab : ItemPrefab
{
	private void Init(Item bonus, int day, int currentDay)
	{
		this.countText.text = bonus.Count.ToString();
		this.image.sprite = bonus.Data.icon;
		// Day is zero-based, so day 0 is labelled 1.
		this.dayText.text = Language.Get("stday", Array.Empty<string>()).Replace("{0}", (day + 1).ToString());
		this.currentDayImage.enabled = day == currentDay;
		// Exactly one background is on: with currentDay 2, day 1 gets currentBG and day 3 gets
		// nextBG.
		this.currentBG.enabled = day <= currentDay;
		this.nextBG.enabled = day > currentDay;
	}

	public bool Active
	{
		get
		{
			return this.activePanel.activeSelf;
		}
		set
		{
			this.activePanel.SetActive(value);
		}
	}

	public void Show(int day = 0)
	{
		this.myPos = base.transform.position;
		// Both bounds are exclusive, so a tile exactly on a border is hidden.
		this.Active = (this.myPos.x > UIDailyBonus.LeftBorder & this.myPos.x < UIDailyBonus.RightBorder);
		// The day is stored even for a hidden tile, which skips Init and keeps its old contents.
		this.myDay = day;
		if (this.Active)
		{
			UIDailyBonus.Bonus bonus = UIDailyBonus.Instance.DailyBonusFind(day);
			Item reward = (bonus.Gems > 0) ? new Item(Player.Current.Items.Gems.id, bonus.Gems) : new Item(Player.Current.Items.Coins.id, bonus.Coins);
			this.Init(reward, day, UIDailyBonus.Instance.InARow);
		}
	}

	[SerializeField]
	private Image currentDayImage;

	[SerializeField]
	private Image currentBG;

	[SerializeField]
	private Image nextBG;

	[SerializeField]
	private Text dayText;

	[SerializeField]
	private GameObject activePanel;

	private Vector3 myPos;

	public int myDay;
}
