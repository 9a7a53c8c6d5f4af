/*
 * Shows progress as the fill amount of an image, which curPorgress reads and writes.
 */
using UnityEngine;

public class ProgressBubble : Bubble {
	[SerializeField]
	UnityEngine.UI.Image progress;
	public void Set( float progress, Sprite icon ) {
		this.progress.fillAmount = progress;
	}

	public float curPorgress {
		get { return progress.fillAmount; }
		set { progress.fillAmount = value; }
	}
}
