using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The generic dialog: a title and one row (UIDialogPart) per Data given, made from the part
/// template that the Data names. A button press closes the dialog and runs its action; closing by
/// other means runs the actions of the buttons marked CallOnClose.
/// </summary>
public class UIDialog : WindowBase
{
	[SerializeField] private Text title;
	[SerializeField] private Transform content;

	[SerializeField] private UIDialogText labelPart;
	[SerializeField] private UIDialogItems itemListPart;
	[SerializeField] private UIDialogItems itemListBuyPart;
	[SerializeField] private UIDialogButton buttonDefaultPart;
	[SerializeField] private UIDialogButton buttonBluePart;
	[SerializeField] private UIDialogButton buttonRedPart;
	[SerializeField] private UIDialogButton buttonConfirmPart;
	[SerializeField] private UIDialogButton videoButtonPart;

	private readonly List<UIDialogPart> parts = new List<UIDialogPart>();
	private Action onClosed;

	public static UIDialog Show(string _title, params Data[] _data)
	{
		var dialog = GUIManager.Instance.GetWindow<UIDialog>();
		// A dialog on screen gives way to the new one as if it were closed.
		dialog.Close(true);
		dialog.Set(_title, _data);
		dialog.Open();
		return dialog;
	}

	public static UIDialog Show(string _title, string _text, params Data[] _data)
	{
		var all = new List<Data> { new Label(_text) };
		all.AddRange(_data);
		return Show(_title, all.ToArray());
	}

	/// <summary>
	/// Shows the dialog once no window is open, after the dialogs queued before it.
	/// </summary>
	public static void ShowQueued(string _title, string _text, params Data[] _data)
	{
		GUIManager.Instance.CallInQueue(() => Show(_title, _text, _data));
	}

	private void Set(string _title, Data[] _data)
	{
		title.text = _title;
		ClearParts();
		onClosed = null;
		foreach (var data in _data)
		{
			if (data is VideoButton && !AdsMimenia.RewardVideoReady())
				continue;
			var part = Instantiate(data.GetPart(this), content);
			part.gameObject.SetActive(true);
			parts.Add(part);
			part.Init(this, data, ref onClosed);
		}
	}

	private void ClearParts()
	{
		foreach (var part in parts)
		{
			if (part != null)
				Destroy(part.gameObject);
		}
		parts.Clear();
	}

	/// <summary>
	/// The listener of a button: closes the dialog without the CallOnClose actions, then runs the
	/// action.
	/// </summary>
	public UnityAction ExecuteAndClose(Action _action)
	{
		return () =>
		{
			onClosed = null;
			Close();
			_action.Execute();
		};
	}

	public override void OnClose()
	{
		var closed = onClosed;
		onClosed = null;
		closed.Execute();
	}

	public abstract class Data
	{
		/// <summary>
		/// The part template of the dialog that shows this data.
		/// </summary>
		public abstract UIDialogPart GetPart(UIDialog _dialog);
	}

	public class Label : Data
	{
		public string Text;

		public Label(string _text)
		{
			Text = _text;
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.labelPart;
		}
	}

	/// <summary>
	/// The items asked for, each as "have/need".
	/// </summary>
	public class ItemList : Data
	{
		public IList<Item> Items;

		public ItemList(IList<Item> _items)
		{
			Items = _items;
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.itemListPart;
		}
	}

	/// <summary>
	/// The items asked for, with a buy button on each that the player lacks.
	/// </summary>
	public class ItemListBuy : ItemList
	{
		public ItemListBuy(IList<Item> _items) : base(_items)
		{
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.itemListBuyPart;
		}
	}

	public class ButtonDefault : UIDialogButton.Data
	{
		public ButtonDefault(string _text, Action _onPressed = null, bool _callOnClose = false) : base(_text, _onPressed, _callOnClose)
		{
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.buttonDefaultPart;
		}
	}

	public class ButtonBlue : UIDialogButton.Data
	{
		public ButtonBlue(string _text, Action _onPressed = null, bool _callOnClose = false) : base(_text, _onPressed, _callOnClose)
		{
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.buttonBluePart;
		}
	}

	public class ButtonRed : UIDialogButton.Data
	{
		public ButtonRed(string _text, Action _onPressed = null, bool _callOnClose = false) : base(_text, _onPressed, _callOnClose)
		{
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.buttonRedPart;
		}
	}

	/// <summary>
	/// The "confirm" button; what it confirms pays for itself (e.g. Area.DoUnlock).
	/// </summary>
	public class ButtonConfirm : UIDialogButton.Data
	{
		public ButtonConfirm(Action _onPressed, bool _callOnClose = false) : base(Language.Get("confirm"), _onPressed, _callOnClose)
		{
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.buttonConfirmPart;
		}
	}

	/// <summary>
	/// Watch a rewarded video to get the item shown on the button; offered only while the ads say a video may be shown.
	/// </summary>
	public class VideoButton : UIDialogButton.Data
	{
		public VideoButton(Item _item, string _actionID) : base(Language.Get("watch_video"), null, false, _item)
		{
			OnPressed = () => AdsMimenia.ShowRewardVideo(_isOk =>
			{
				if (_isOk)
					Player.Current.Items.AddItem(_item, null, StatisticTag.VIRTUALWINS, ProcessMethod.Final);
			}, _actionID);
		}

		public override UIDialogPart GetPart(UIDialog _dialog)
		{
			return _dialog.videoButtonPart;
		}
	}
}
