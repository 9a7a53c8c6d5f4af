/*
 * Cycles an Image through Colors, moving on every timer seconds and wrapping to the first, and
 * plays the Animation again after a random 5 to 29 whole seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorChanger : MonoBehaviour
{

	public Color[] Colors;

	public int timer;
	float colorTimeLeft;
	public Image image;

	public Animation animation;
	int colorIndex;
	float animationTimeLeft;
	void Update()
	{
		colorTimeLeft -= Time.deltaTime;
		if (colorTimeLeft < 0)
		{
			colorTimeLeft = timer;
			// Both timers start at zero, so the first frame already moves to index 1 and plays the
			// animation.
			colorIndex++;
			if (colorIndex >= Colors.Length)
			{
				colorIndex = 0;
			}
			image.color = Colors[colorIndex];
		}
		animationTimeLeft -= Time.deltaTime;
		if (animationTimeLeft < 0)
		{
			animationTimeLeft = Random.Range(5,30);
			animation.Play();
		}
	}
}
