/*
 * A window that brings the train back at once for a number of gems set in the inspector, with the
 * price label refreshed on every open. Pressing the button removes the gems from the current
 * player. On success it speeds up the train entity and closes. When there are too few gems,
 * nothing is removed and the bank page for gems opens instead.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brings the train that is on its way back at once, for gems.
/// </summary>
public class UISpeedUpTrain : WindowBase
{
	[SerializeField]
	private Button speedUpButton;
	[SerializeField]
	private Text priceText;

	[Tooltip("What bringing the train back costs, gems")]
	public int price = 5;

	public static void Show()
	{
		Open<UISpeedUpTrain>();
	}

	protected override void Awake()
	{
		speedUpButton.onClick.AddListener(SpeedUp);
		base.Awake();
	}

	public override void OnOpen()
	{
		priceText.text = price.ToString();
	}

	private void SpeedUp()
	{
		if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, price, gameObject, StatisticTag.SPEEDUP))
		{
			Player.Current.Entities.GetEntity<EntityTrain>().SpeedUp();
			Close();
		}
		else
		{
			UIBank.ShowPage(Player.Current.Items.Gems.id, StatisticTag.SPEEDUP);
		}
	}
}
