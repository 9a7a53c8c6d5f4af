using Mimenia.SDK.GUI;

/// <summary>
/// The shop where the ship's tourists buy: a tap opens its upgrades.
/// </summary>
public class EntityTouristShop : EntityStatic
{
	protected override void Init()
	{
		base.Init();
		if (Map != null)
		{
			Map.OnSelectFirst += OnTap;
		}
	}

	private bool OnTap(bool _isMine)
	{
		if (_isMine)
		{
			GUIManager.Instance.GetWindow<UIUpgradeTouristShopInterface>().Open(this);
		}
		return _isMine;
	}
}
