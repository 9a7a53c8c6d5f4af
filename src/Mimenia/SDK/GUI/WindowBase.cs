using System;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Base of every window: one instance per type, placed under GUIManager in the scene. A window
	/// opens through Open() (or the virtual Open(EntityBase), which buildings and GUIManager call and
	/// which ends in Open()), and closes through Close(), which TryClose may refuse unless silent.
	/// </summary>
	public class WindowBase : GUIElement<WindowBase>
	{
		/// <summary>
		/// What a window does to the rest of the GUI while it is open; see GUIManager.Refresh.
		/// </summary>
		[Flags]
		public enum WindowSettings
		{
			/// <summary>Not closed by the background, CloseAllWindows(false) or other windows opening.</summary>
			manualCloseOnly = 1,
			/// <summary>Opening it leaves the other windows open.</summary>
			noCloseallOnOpen = 2,
			/// <summary>No background behind it.</summary>
			hideDarkBack = 4,
			/// <summary>The background behind it is transparent (it still takes the clicks).</summary>
			transparentBack = 8,
			/// <summary>The vignette shows while it is open.</summary>
			vignetteBack = 16,
			/// <summary>The main interface hides while it is open.</summary>
			hideMainUI = 32,
			/// <summary>Closed when any other window opens, even one that closes nothing else.</summary>
			closeByAnyOpen = 64,
			/// <summary>A popup over the others: AnyWindowsOpened(true) and queued calls may ignore it.</summary>
			secondary = 128
		}

		public WindowSettings Settings;

		public event Action OnThisClosed;

		public bool IsOpened { get; private set; }

		public bool isClosing { get; private set; }

		/// <summary>
		/// Set by a window while it fills its content.
		/// </summary>
		protected bool isLoading;

		/// <summary>
		/// Seconds that a window's opening animation takes.
		/// </summary>
		public float AnimationTime;

		protected virtual void Awake()
		{
			Register(this);
		}

		/// <summary>
		/// The window of type T from GUIManager, opened through Open(EntityBase) with no entity.
		/// </summary>
		public static T Open<T>() where T : WindowBase
		{
			var window = GUIManager.Instance.GetWindow<T>();
			window.Open((EntityBase)null);
			return window;
		}

		public static T Open<T>(EntityBase _entity) where T : WindowBase
		{
			var window = GUIManager.Instance.GetWindow<T>();
			window.Open(_entity);
			return window;
		}

		public static void Close<T>() where T : WindowBase
		{
			var window = GUIManager.Instance.GetWindow<T>();
			if (window != null)
				window.Close();
		}

		/// <summary>
		/// Opening for an entity: windows override it to prepare or to refuse (false); the base just
		/// opens.
		/// </summary>
		public virtual bool Open(EntityBase _entity)
		{
			return Open();
		}

		public bool Open()
		{
			if (IsOpened)
				return true;
			if (!TryOpen())
				return false;
			isClosing = false;
			GUIManager.Instance.BeforeOpen(this);
			IsOpened = true;
			Opened.Remove(this);
			Opened.Add(this);
			gameObject.SetActive(true);
			transform.SetAsLastSibling();
			GUIManager.Instance.Refresh();
			OnOpen();
			GUIManager.WindowOpened(this);
			return true;
		}

		public void Close()
		{
			Close(false);
		}

		/// <summary>
		/// A silent close cannot be refused by TryClose.
		/// </summary>
		public void Close(bool silent)
		{
			if (!IsOpened || isClosing)
				return;
			if (!silent && !TryClose())
				return;
			isClosing = true;
			IsOpened = false;
			Opened.Remove(this);
			OnClose();
			if (!IsOpened)
			{
				GUIManager.Instance.Refresh();
				// The window plays its closing for AnimationTime (a frame at least), so what its close
				// starts on it still runs; a closed window that is not shown hides at once.
				if (gameObject.activeInHierarchy)
					StartCoroutine(Hide());
				else
					Hidden();
			}
			OnThisClosed?.Invoke();
		}

		private System.Collections.IEnumerator Hide()
		{
			yield return null;
			yield return new WaitForSeconds(AnimationTime);
			if (!IsOpened)
				Hidden();
		}

		private void Hidden()
		{
			gameObject.SetActive(false);
			isClosing = false;
		}

		/// <summary>
		/// False keeps the window shut.
		/// </summary>
		protected virtual bool TryOpen()
		{
			return true;
		}

		/// <summary>
		/// False keeps the window open.
		/// </summary>
		protected virtual bool TryClose()
		{
			return true;
		}

		public virtual void OnOpen()
		{
		}

		public virtual void OnClose()
		{
		}
	}

	/// <summary>
	/// The window flags under the names the tutorial panel uses.
	/// </summary>
	public static class WindowSettingsFlag
	{
		public const WindowBase.WindowSettings DoesNotCloseGameMenu = WindowBase.WindowSettings.noCloseallOnOpen;
		public const WindowBase.WindowSettings AllowMiniMenu = WindowBase.WindowSettings.secondary;
	}
}
