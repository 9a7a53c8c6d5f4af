using Mimenia.SDK.GUI;

/// <summary>
/// The hotel of the ship's tourists: a tap opens its window, where it is upgraded.
/// </summary>
public class EntityHotel : EntityStatic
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
			GUIManager.Instance.GetWindow<UIHotelInterface>().Open(this);
		}
		return _isMine;
	}
}
