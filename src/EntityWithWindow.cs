using Mimenia.SDK.GUI;

/// <summary>
/// A building whose tap (a second tap, once selected) opens its window on it.
/// </summary>
public abstract class EntityWithWindow<T> : EntityStatic where T : WindowBase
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
			GUIManager.Instance.GetWindow<T>().Open(this);
		}
		return _isMine;
	}
}
