using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Full-screen background placed right behind the topmost window: dark or transparent, it takes
	/// the taps that miss the window. A tap closes that window (unless it is manualCloseOnly) and is
	/// passed on as MapClick with its screen position.
	/// </summary>
	public class WindowBackground : MonoBehaviour, IPointerClickHandler
	{
		public static WindowBackground Instance;

		public event Action<Vector2> MapClick;

		[SerializeField] private Image image;
		[SerializeField] private float darkAlpha = 0.7f;

		private WindowBase owner;

		private void Awake()
		{
			Instance = this;
		}

		public static void Show(bool _dark, WindowBase _window)
		{
			if (Instance == null)
				return;
			Instance.owner = _window;
			Instance.gameObject.SetActive(true);
			var t = Instance.transform;
			// Behind the window when both share a parent, else on top of the parent's children.
			if (_window != null && _window.transform.parent == t.parent)
				t.SetSiblingIndex(Mathf.Max(0, _window.transform.GetSiblingIndex() - (t.GetSiblingIndex() < _window.transform.GetSiblingIndex() ? 1 : 0)));
			if (Instance.image != null)
			{
				var color = Instance.image.color;
				color.a = _dark ? Instance.darkAlpha : 0f;
				Instance.image.color = color;
			}
		}

		public static void Hide()
		{
			if (Instance == null)
				return;
			Instance.owner = null;
			Instance.gameObject.SetActive(false);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			MapClick?.Invoke(eventData.position);
			if (owner != null && owner.IsOpened && !owner.Settings.IsManualCloseOnly())
				owner.Close();
		}
	}
}
