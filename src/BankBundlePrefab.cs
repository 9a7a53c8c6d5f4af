using Mimenia.SDK.IAP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bundle cell of the bank: the item's icon, the amount, the price, and a buy button that buys the
/// bundle through Bank.Buy.
/// </summary>
public class BankBundlePrefab : GUIItem
{
	[SerializeField] private Image image;
	[SerializeField] private Text amountText;
	[SerializeField] private Text priceText;
	[SerializeField] private Button buyButton;

	private VirtualGood bundle;

	private void Awake()
	{
		buyButton.onClick.AddListener(() => Bank.Buy(bundle));
	}

	public void Init(VirtualGood _bundle)
	{
		bundle = _bundle;
		image.sprite = ItemDatabase.instance[_bundle.id].icon;
		amountText.text = _bundle.amount.ToString();
		priceText.text = _bundle.price;
	}
}
