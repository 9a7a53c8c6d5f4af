using UnityEngine;

/// <summary>
/// The mark under the selected map object: placed on its footprint and sized to it, following it while
/// it moves when asked to.
/// </summary>
public class SelectionHighlight : MonoBehaviour
{
	public static SelectionHighlight instance;

	private MapObject target;
	private bool follow;

	void Awake()
	{
		instance = this;
	}

	public void ShowHighlight(MapObject _target, bool _follow)
	{
		target = _target;
		follow = _follow;
		Place();
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		target = null;
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		if (follow && target != null)
		{
			Place();
		}
	}

	private void Place()
	{
		Bounds box = target.BoundingBox;
		transform.position = new Vector3(box.center.x, 0f, box.center.z);
		transform.localScale = new Vector3(box.size.x, 1f, box.size.z);
	}
}
