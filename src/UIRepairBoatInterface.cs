/*
 * Window listing the items a repair needs, with a confirm button that runs the caller's callback.
 * Show takes the window from the GUI manager and calls Set. Set opens the window, stores items and
 * callback, fills one list element per item, and sets localized texts from fixed repair-boat keys
 * or from given ones. OnOpen adds the button listeners; OnClose removes them all and clears the
 * list.
 */
using UnityEngine;

using UnityEngine.UI;

using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;


using Mimenia.SDK.GUI;

public class UIRepairBoatInterface : WindowBase
{
	[SerializeField] protected Button closeButton;
	[SerializeField] protected Button upgradeButton;

	[SerializeField] protected GUIList needsPrefab;

	[SerializeField] protected Text questionText;
	[SerializeField] protected Text titleText;

	protected IList<Item> needs;
	
	private Action onUpgrade;
	
	
	public virtual void Upgrade()
	{
		Close();
	}

	protected void Init()
	{
		int i = 0;
		foreach (Item item in needs)
		{
			ItemPrefab needPrefab = needsPrefab.getElement(i, true) as ItemPrefab;
			needPrefab.Init(item);
			i++;
		}
	}

	public void Set(IList<Item> needs, Action onUpgrade, int currentLevelBoat = -1)
	{
		Open();
		this.needs = needs;
		this.onUpgrade = onUpgrade;
		// Init reads the needs just stored, so they must be set first.
		Init();	

		questionText.text = Language.Get("repair_boat_question");
		titleText.text = Language.Get("repair_boat_title");
	}

	private void Set(IList<Item> needs, Action onUpgrade, string title, string question)
	{
		Open();
		this.needs = needs;
		this.onUpgrade = onUpgrade;
		Init();	

		questionText.text = Language.Get(question);
		titleText.text = Language.Get(title);
	}

	public override void OnOpen()
	{
		closeButton.onClick.AddListener(
			delegate
			{
				Close();
			});

		upgradeButton.onClick.AddListener(
			delegate()
			{
				// The callback runs before Upgrade, which subclasses may override; the base only
				// closes.
				if (onUpgrade != null)
					onUpgrade();
				Upgrade();
			});
	}

	public override void OnClose()
	{
		closeButton.onClick.RemoveAllListeners();
		upgradeButton.onClick.RemoveAllListeners();
		// Clearing here lets the next Set start from an empty list.
		needsPrefab.Clear();
	}

	public static void Show(IList<Item> items, Action onUpgrade)
	{
		GUIManager.Instance.GetWindow<UIRepairBoatInterface>().Set(items,onUpgrade);
	}

	public static void Show(IList<Item> items, Action onUpgrade, string title, string question)
	{
		GUIManager.Instance.GetWindow<UIRepairBoatInterface>().Set(items, onUpgrade, title, question);
	}
}
