/*
 * Window for enlarging the player's item storage. Opening it runs LoadItems, which shows used
 * against total slots, labels the next size, toggles the extend button by whether every required
 * item is held, and fills the list with one buy entry per price item. Pressing extend closes the
 * window and tries the upgrade. If the upgrade fails, the shortage purchase flow starts with
 * ExtendStorage and ShowBank as its callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;

public class UIExtendStorageInterface : WindowBase
{
	#region Variables

	[SerializeField] private Button   closeButton;
	[SerializeField] private Button   extendButton;
	[SerializeField] private UIValueSlider progressBar;
	[SerializeField] private Text     text;
	[SerializeField] private GUIList  items;

	private const string locale_key = "increase_space";
	
	#endregion

	protected override void Awake()
	{
		closeButton.onClick.AddListener(CloseWindow);
		extendButton.onClick.AddListener(ExtendStorageButton);

		base.Awake();
	}

	private void CloseWindow()
	{
		Close();
	}

	private void ExtendStorageButton()
	{
		Close();
		ExtendStorage();
	}

	private void ExtendStorage()
	{
		if(!Player.Current.Items.TryUpgrade())
		{
			Payment.PurchaseShortage(Player.Current.Items.UpgradePrice(), 
				StatisticTag.RECIPE, ExtendStorage, ShowBank);
		}
	}
	
	private void ShowBank()
	{
		UIBank.ShowGem(StatisticTag.RECIPE);
	}

	public static void Show()
	{
		GUIManager.Instance.GetWindow<UIExtendStorageInterface>().Open();
	}

	private void CheckTick(System.Collections.IList needs)
    {
		bool enough = true;
		foreach (Item item in needs)
		{
			int need = (int)item.Count;
			int count = Player.Current.Items.ItemCount(item.id);
			// The &= keeps enough false once any item falls short; an empty list leaves it true.
			enough &= need <= count;
		}

		extendButton.GetComponent<SpriteToggle>().Active = enough;
    }

	private void LoadItems(bool open = false)
	{
		if(open)
		{
			Open();
		}

		progressBar.SetWithoutAnimation(Player.Current.Items.StorageItemsCount(), Player.Current.Items.Size);
		text.text = Language.Get(locale_key) + " " + Player.Current.Items.NextSize;

		CheckTick(Player.Current.Items.UpgradePrice());

		// i picks the list slot for each price item, in order.
		int i = 0;
		var unlockPrice = Player.Current.Items.UpgradePrice();
		foreach (Item item in unlockPrice)
		{
			(items.getElement(i, true) as BuyItemPrefab)
                .Init(item, () => 
			{
				// After a purchase, the window is reopened and everything reloaded, so counts and
				// the button state refresh.
				LoadItems(true);
			}, StatisticTag.STORAGE);
			i++;
		}
	}

	public override void OnOpen()
	{
		LoadItems();
	}
}
