/*
 * Shows one required item as an icon with a have/required count. The count is colored green when
 * the player holds enough and red otherwise, with a matching looping or stopped animation. It
 * listens to the global items-updated event and refreshes only for its own item id while active.
 * Subscribing always removes the handler first, so repeated Init or OnEnable calls never stack
 * duplicate handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Items;

public class TaskBubble : GUIItem
{
	public Text CountText;
	public Image ItemImage;

	[SerializeField]
	Animation myAnimation;

	/// <summary>
	/// Count color used when the player holds at least the required amount; BadColor is used below
	/// it.
	/// </summary>
	public static readonly Color GoodColor = new Color32(112, 222, 58, 255);
	public static readonly Color BadColor = new Color32(255, 42, 0, 255);

	public bool Active
	{
		set
		{
			gameObject.SetActive(value);
		}
	}

	Item _myItem;
	bool _enough;

	public void Init(Item item)
	{
		// Active = true runs last so that, if the bubble was hidden, OnEnable starts the
		// appearance animation after the data is set.
		_myItem = item;
		PlayerItems.ItemsUpdatedEventGlobal -= PlayerItemsOnItemsUpdatedEventGlobal;
		PlayerItems.ItemsUpdatedEventGlobal += PlayerItemsOnItemsUpdatedEventGlobal;
		Init();
		Active = true;
	}

	void Init()
	{
		ItemImage.sprite = _myItem.Data.icon;
		var required = (int)_myItem.Count;
		var onPlayer = Player.Current.Items.ItemCount(_myItem.id);

		// Example: a requirement of 5 with 3 held gives "3/5" in BadColor and the stopped
		// animation; with 5 held the count turns GoodColor.
		_enough = required <= onPlayer;
		CountText.color = _enough ? GoodColor : BadColor;
		CountText.text = "" + onPlayer + "/" + required;

		myAnimation.Play(_enough ? "ClickIcoAnim" : "ClickIcoStop");
	}

	/// <summary>
	/// Plays the active animation for one second, then settles on the animation that matches the
	/// current enough state.
	/// </summary>
	IEnumerator PlayAppearence()
	{
		myAnimation.Play("ClickIcoAnim");
		yield return new WaitForSeconds(1f);
		myAnimation.Play(_enough ? "ClickIcoAnim" : "ClickIcoStop");
	}

	void PlayerItemsOnItemsUpdatedEventGlobal(Player player, int pId, int pCount, Mimenia.SDK.Plugins.StatisticTag _statisticTag)
	{
		// Unity's overloaded equality makes this true for a destroyed component still subscribed
		// to the static event; the handler then removes itself.
		if (this == null)
		{
			Debug.LogError("Event called from destroyed object...");
			PlayerItems.ItemsUpdatedEventGlobal -= PlayerItemsOnItemsUpdatedEventGlobal;
			return;
		}

		if (_myItem != null && gameObject.activeSelf && _myItem.id == pId)
			Init();
	}

	void OnEnable()
	{
		StartCoroutine(PlayAppearence());
		PlayerItems.ItemsUpdatedEventGlobal -= PlayerItemsOnItemsUpdatedEventGlobal;
		PlayerItems.ItemsUpdatedEventGlobal += PlayerItemsOnItemsUpdatedEventGlobal;
	}

	void OnDisable()
	{
		PlayerItems.ItemsUpdatedEventGlobal -= PlayerItemsOnItemsUpdatedEventGlobal;
	}
}
