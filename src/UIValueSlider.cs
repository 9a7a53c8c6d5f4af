using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar filled to value out of max: SetWithoutAnimation puts it there at once, a new Value runs
/// the bar to it over animationTime.
/// </summary>
public class UIValueSlider : MonoBehaviour
{
	[SerializeField] private Image fill;
	[SerializeField] private float animationTime = 0.5f;

	private int value, max;
	private float shown;

	public int Value
	{
		set { this.value = value; }
	}

	public void SetWithoutAnimation(int _value, int _max)
	{
		value = _value;
		max = _max;
		shown = _value;
		Show();
	}

	private void Update()
	{
		if (shown == value)
			return;
		shown = Mathf.MoveTowards(shown, value, Mathf.Max(1, max) * Time.deltaTime / animationTime);
		Show();
	}

	private void Show()
	{
		fill.fillAmount = max > 0 ? Mathf.Clamp01(shown / max) : 0f;
	}
}
