using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the "you need these goods" windows: lists the items asked for in itemsList, one
/// ItemPrefab cell each. Subclasses pay (buying what is lacking) or run their upgrade in OkButtonClick;
/// a window that needs the goods held first checks them with CheckButtonActive.
/// </summary>
public class UINeedItem : WindowBase
{
	[SerializeField] protected GUIList itemsList;
	[SerializeField] protected Button okButton;
	[SerializeField] protected Button closeButton;

	public StatisticTag statisticsTag;

	/// <summary>
	/// The window's OnThisClosed, under the name that the needs windows use.
	/// </summary>
	protected event System.Action onThisClosed { add { OnThisClosed += value; } remove { OnThisClosed -= value; } }

	protected override void Awake()
	{
		base.Awake();
		closeButton.onClick.AddListener(() => Close());
	}

	/// <summary>
	/// OK is wired on opening (once), so that a window with an Awake of its own has it too.
	/// </summary>
	public override void OnOpen()
	{
		okButton.onClick.RemoveListener(OkButtonClick);
		okButton.onClick.AddListener(OkButtonClick);
	}

	/// <summary>
	/// Opens the window and lists the items; without _showOwned the ones already held in full are
	/// left out.
	/// </summary>
	public virtual void SetItems(IList<Item> items, bool _showOwned = true)
	{
		if (!IsOpened)
			Open();
		itemsList.Clear();
		int i = 0;
		foreach (var item in items)
		{
			if (!_showOwned && Player.Current.Items.ItemCount(item.id) >= (int)item.Count)
				continue;
			((ItemPrefab)itemsList.getElement(i++, true)).Init(item);
		}
	}

	/// <summary>
	/// OK is pressable only when every item is held in the count asked for; an item asked with
	/// count 0 stands for a task not met yet.
	/// </summary>
	protected void CheckButtonActive(List<Item> items)
	{
		bool enough = true;
		foreach (var item in items)
			enough &= (int)item.Count > 0 && Player.Current.Items.ItemCount(item.id) >= (int)item.Count;
		okButton.interactable = enough;
	}

	public virtual void OkButtonClick()
	{
		Close();
	}

	public override void OnClose()
	{
		itemsList.Clear();
	}
}
