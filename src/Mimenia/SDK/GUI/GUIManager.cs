using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// The GUI root of the scene: finds the windows placed under it, opens them by type, keeps the
	/// background, vignette and main interface in step with the open windows, and runs queued calls
	/// once no window is open.
	/// </summary>
	public class GUIManager : MonoBehaviour
	{
		public enum SpriteMode
		{
			Normal,
			Additive
		}

		private class QueuedCall
		{
			public Action Action;
			public bool IgnoreDrag;
			public bool IgnorePopup;
		}

		public static GUIManager Instance;

		public static event Action<WindowBase> OnWindowOpened;

		/// <summary>
		/// The main interface (HUD), hidden while a window with hideMainUI is open.
		/// </summary>
		[SerializeField] private GameObject mainUI;

		/// <summary>
		/// Material that the Additive sprite mode puts on images.
		/// </summary>
		[SerializeField] private Material additiveMaterial;

		[SerializeField] private float vignetteSpeed = 5f;

		private readonly List<QueuedCall> queue = new List<QueuedCall>();

		private void Awake()
		{
			Instance = this;
			FindWindows();
		}

		/// <summary>
		/// Windows stay active in the scene until every one has woken up, then the closed ones hide.
		/// </summary>
		private void Start()
		{
			foreach (var window in GetComponentsInChildren<WindowBase>(true))
			{
				if (!window.IsOpened)
					window.gameObject.SetActive(false);
			}
			Refresh();
		}

		private void Update()
		{
			// The back key asks to quit, over a promo banner.
			if (Input.GetKeyDown(KeyCode.Escape))
				QuitWindow.Show(true);
			// One queued call per frame, and only while nothing it waits for is open.
			for (int i = 0; i < queue.Count; i++)
			{
				if (AnyWindowsOpened(queue[i].IgnorePopup))
					continue;
				if (!queue[i].IgnoreDrag && Map.instance != null && Map.instance.currentMode == Map.MapControlMode.Drag)
					continue;
				var call = queue[i];
				queue.RemoveAt(i);
				call.Action();
				break;
			}
		}

		private void FindWindows()
		{
			foreach (var window in GetComponentsInChildren<WindowBase>(true))
				GUIElement<WindowBase>.Register(window);
		}

		public T GetWindow<T>() where T : WindowBase
		{
			var window = GUIElement<WindowBase>.GetElement<T>();
			if (window == null)
			{
				FindWindows();
				window = GUIElement<WindowBase>.GetElement<T>();
			}
			return window;
		}

		/// <summary>
		/// The window of that type (exactly, else derived from it), as a tutorial names it.
		/// </summary>
		public WindowBase GetWindow(Type _type)
		{
			var windows = GetComponentsInChildren<WindowBase>(true);
			return Array.Find(windows, w => w.GetType() == _type) ?? Array.Find(windows, _type.IsInstanceOfType);
		}

		public T OpenWindow<T>() where T : WindowBase
		{
			return WindowBase.Open<T>();
		}

		/// <summary>
		/// Opens the window once no other window is open.
		/// </summary>
		public void OpenWindowQueued<T>() where T : WindowBase
		{
			CallInQueue(() => OpenWindow<T>());
		}

		/// <summary>
		/// Runs the action on a later frame, once no window is open (secondary ones aside when
		/// _ignorePopup) and, unless _ignoreDrag, nothing is dragged on the map; after the calls
		/// queued before it.
		/// </summary>
		public void CallInQueue(Action _action, bool _ignoreDrag = false, bool _ignorePopup = false, bool _ignoreRestrictions = false)
		{
			queue.Add(new QueuedCall { Action = _action, IgnoreDrag = _ignoreDrag, IgnorePopup = _ignorePopup });
		}

		/// <summary>
		/// Closes the open windows; manualCloseOnly ones only when _force.
		/// </summary>
		public void CloseAllWindows(bool _force = false)
		{
			foreach (var window in GUIElement<WindowBase>.Opened.ToArray())
			{
				if (_force)
					window.Close(true);
				else if (!window.Settings.IsManualCloseOnly())
					window.Close();
			}
		}

		public bool AnyWindowsOpened(bool _ignoreSecondary = false, bool _ignoreManualCloseOnly = false)
		{
			GUIElement<WindowBase>.Opened.RemoveAll(w => w == null);
			foreach (var window in GUIElement<WindowBase>.Opened)
			{
				if (_ignoreSecondary && window.Settings.IsSecondary())
					continue;
				if (_ignoreManualCloseOnly && window.Settings.IsManualCloseOnly())
					continue;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The open window of exactly this type, or null.
		/// </summary>
		public static WindowBase GetOpened(Type _type)
		{
			return GUIElement<WindowBase>.Opened.Find(w => w != null && w.GetType() == _type);
		}

		public static void ToggleSpriteMode(Image[] _images, SpriteMode _mode)
		{
			foreach (var image in _images)
			{
				if (image != null)
					image.material = _mode == SpriteMode.Additive && Instance != null ? Instance.additiveMaterial : null;
			}
		}

		/// <summary>
		/// Fills reward slots: the count and the item's icon of each reward; the slots past the rewards are hidden.
		/// </summary>
		public static void SetupRewardList(Text[] _labels, Image[] _icons, QuestReward[] _rewards)
		{
			for (int i = 0; i < _labels.Length; i++)
			{
				bool shown = _rewards != null && i < _rewards.Length;
				_labels[i].gameObject.SetActive(shown);
				_icons[i].gameObject.SetActive(shown);
				if (shown)
				{
					_labels[i].text = _rewards[i].itemCount.ToString();
					_icons[i].sprite = ItemDatabase.instance[_rewards[i].itemID].icon;
				}
			}
		}

		/// <summary>
		/// Called by a window about to open: the others that it closes are closed first.
		/// </summary>
		internal void BeforeOpen(WindowBase _window)
		{
			bool closeAll = !_window.Settings.IsNoCloseallOnOpen();
			foreach (var window in GUIElement<WindowBase>.Opened.ToArray())
			{
				if (window == _window || window == null)
					continue;
				if (window.Settings.IsCloseByAnyOpen() || closeAll && !window.Settings.IsManualCloseOnly() && !_window.Settings.IsSecondary())
					window.Close();
			}
		}

		internal static void WindowOpened(WindowBase _window)
		{
			OnWindowOpened?.Invoke(_window);
		}

		/// <summary>
		/// Puts the background behind the topmost window that has one, and shows the vignette and
		/// the main interface as the open windows ask.
		/// </summary>
		internal void Refresh()
		{
			var opened = GUIElement<WindowBase>.Opened;
			opened.RemoveAll(w => w == null);
			WindowBase back = null;
			bool vignette = false, hideMain = false;
			foreach (var window in opened)
			{
				if (!window.Settings.IsHideDarkBack())
					back = window;
				vignette |= window.Settings.IsVignetteBack();
				hideMain |= window.Settings.IsHideMainUI();
			}
			if (back != null)
				WindowBackground.Show(!back.Settings.IsTransparentBack(), back);
			else
				WindowBackground.Hide();
			if (vignette)
				GUIVignette.Show(vignetteSpeed);
			else
				GUIVignette.Hide(vignetteSpeed);
			if (mainUI != null)
				mainUI.SetActive(!hideMain);
		}
	}
}
