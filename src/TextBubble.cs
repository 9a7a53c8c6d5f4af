/*
 * Writes a bonus as a rounded percent, so 0.25 shows "+25%", or writes any given text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBubble : Bubble {
	[SerializeField]
	Text textMesh;
	 public void Set( float bonus) {
		int percent = Mathf.RoundToInt(bonus*100);
		textMesh.text = "+" + percent+ "%";
	}
	 public void Set( string text) {
		textMesh.text = text;
	}
}
