using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bank: the page of one item (gems, coins) lists the bank bundles of that item, each bought
/// for money through the store (Bank.Buy).
/// </summary>
public class UIBank : WindowBase
{
	public static UIBank instance;

	[SerializeField] private Button closeButton;
	[SerializeField] private GUIList bundles;

	protected override void Awake()
	{
		instance = this;
		closeButton.onClick.AddListener(() => Close());
		base.Awake();
	}

	public static void ShowGem(StatisticTag _tag)
	{
		ShowPage(Player.Current.Items.Gems.id, _tag);
	}

	public static void ShowPage(int itemId, StatisticTag _tag)
	{
		UIBank bank = GUIManager.Instance.GetWindow<UIBank>();
		bank.Open();
		bank.bundles.Clear();
		int i = 0;
		foreach (VirtualGood bundle in BankBundles.bundles)
		{
			if (bundle.id == itemId)
				((BankBundlePrefab)bank.bundles.getElement(i++, true)).Init(bundle);
		}
	}
}
