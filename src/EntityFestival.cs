using Mimenia.SDK.GUI;

/// <summary>
/// The festival place: a tap opens its window, which repairs, starts or shows the festival.
/// </summary>
public class EntityFestival : EntityStatic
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
			GUIManager.Instance.GetWindow<UIFestivalInterface>().Open(this);
		}
		return _isMine;
	}
}
