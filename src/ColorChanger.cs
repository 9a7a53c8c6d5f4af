using UnityEngine;
using UnityEngine.UI;

public class ColorChanger : MonoBehaviour
{

	public Color[] Colors;

	public int timer;
	float tm;
	public Image image;

	public Animation animation;
	int cno;
	float tm2;
	void Update()
	{
		tm -= Time.deltaTime;
		if (tm < 0)
		{
			// Timer counts in whole seconds; the first colour shown is index 1 because the counter
			// increments first.
			tm = timer;
			cno++;
			if (cno >= Colors.Length)
			{
				cno = 0;
			}
			image.color = Colors[cno];
		}
		tm2 -= Time.deltaTime;
		if (tm2 < 0)
		{
			// Animation replays after a random 5 to 29 seconds, as the integer range excludes its
			// upper bound.
			tm2 = Random.Range(5,30);
			animation.Play();
		}
	}
}
