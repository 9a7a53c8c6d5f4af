using UnityEngine;

/// <summary>
/// The highlight of the selected zone: one box laid over the zone's border.
/// </summary>
public class AreaHighlight : MonoBehaviour
{
	public static AreaHighlight instance;

	[SerializeField]
	private Transform highlight;

	private void Awake()
	{
		instance = this;
	}

	public void ShowHighlight(Area _area)
	{
		highlight.position = _area.Center;
		highlight.localScale = new Vector3(_area.Size.x, 1f, _area.Size.z);
		highlight.gameObject.SetActive(true);
	}

	public void HideHighlight()
	{
		highlight.gameObject.SetActive(false);
	}
}
