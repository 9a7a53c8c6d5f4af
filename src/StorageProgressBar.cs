/*
 * Shows a stored amount against its capacity by writing "current/capacity" to a text and moving a
 * slider, either at once or through the slider's Value.
 */
using Mimenia.SDK.Entities;
using UnityEngine;
using UnityEngine.UI;

public class StorageProgressBar : MonoBehaviour
{
	[SerializeField]
	private Text count;

	[SerializeField]
	private UIValueSlider slider;

	public float min;
	public float max;

	public void calcProgress(int current, int capacity)
	{
		slider.SetWithoutAnimation(current, capacity);
		count.text = current + "/" + (capacity);
	}
	
	public void CalcCorotuineProgress(int current, int capacity)
	{
		count.text = current + "/" + (capacity);
		slider.Value = current;
	}
}
