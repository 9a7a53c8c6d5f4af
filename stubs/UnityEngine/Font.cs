// Stand-in for UnityEngine.Font, FontStyle, TextAnchor, the wrap modes, GUIContent and GUI.changed (Unity is not on this
// machine): holders, no glyphs are rasterized.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public sealed class Font : Object
	{
		[NonSerialized] readonly HashSet<string> m_Requested = new HashSet<string>();

		public Font() { name = ""; }
		public Font(string name) { this.name = name; }

		public bool dynamic { get; set; } = true;
		public int fontSize { get; set; } = 16;

		// Remembers which characters were asked for at which size and style.
		public void RequestCharactersInTexture(string characters) { RequestCharactersInTexture(characters, 0, FontStyle.Normal); }
		public void RequestCharactersInTexture(string characters, int size) { RequestCharactersInTexture(characters, size, FontStyle.Normal); }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			foreach (char c in characters ?? "") m_Requested.Add(c + "/" + size + "/" + (int)style);
		}
	}

	public class GUIContent
	{
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }

		public string text { get; set; } = "";
		public Texture image { get; set; }
		public string tooltip { get; set; } = "";
		public static GUIContent none => new GUIContent("");
	}

	public class GUI
	{
		// Set when a control's value changed; editors and immediate-mode GUI read and reset it.
		public static bool changed { get; set; }
		public static bool enabled { get; set; } = true;
		public static Color color { get; set; } = Color.white;
	}
}
