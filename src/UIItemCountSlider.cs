using System;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD counter of one item of the current player: when the count changes, the shown number runs
/// to the new count over animationTime, and OnAnimationEnd then reports the item with its count.
/// </summary>
public class UIItemCountSlider : MonoBehaviour
{
	public static event Action<Item> OnAnimationEnd;

	[SerializeField] private int itemId;
	[SerializeField] private Text countText;
	[SerializeField] private float animationTime = 1f;

	private int from, target;
	private float elapsed;
	private bool animating, held;

	public int ItemId => itemId;

	private void OnEnable()
	{
		PlayerItems.ItemsUpdatedEventGlobal += OnItemsUpdated;
		Player.OnLoaded += OnLoaded;
		Show();
	}

	private void OnDisable()
	{
		PlayerItems.ItemsUpdatedEventGlobal -= OnItemsUpdated;
		Player.OnLoaded -= OnLoaded;
	}

	/// <summary>
	/// A loaded profile brings its counts at once.
	/// </summary>
	private void OnLoaded(Player _player, bool _first)
	{
		if (_player.IsCurrent() && !held)
			Show();
	}

	private void Show()
	{
		if (Player.Current != null)
			from = target = Player.Current.Items.ItemCount(itemId);
		animating = false;
		countText.text = target.ToString();
	}

	private void OnItemsUpdated(Player _player, int _id, int _count, StatisticTag _tag)
	{
		if (_id != itemId || !_player.IsCurrent() || held)
			return;
		// A change during a run starts the next run from the number on screen.
		from = animating ? Mathf.RoundToInt(Mathf.Lerp(from, target, elapsed / animationTime)) : target;
		target = _player.Items.ItemCount(itemId);
		elapsed = 0f;
		animating = true;
	}

	/// <summary>
	/// Shows _count and keeps it, whatever the count does, until Run.
	/// </summary>
	public void Hold(int _count)
	{
		held = true;
		animating = false;
		from = _count;
		countText.text = _count.ToString();
	}

	/// <summary>
	/// Runs the number kept on screen to the player's count.
	/// </summary>
	public void Run()
	{
		if (!held)
			return;
		held = false;
		target = Player.Current.Items.ItemCount(itemId);
		elapsed = 0f;
		animating = true;
	}

	private void Update()
	{
		if (!animating)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < animationTime)
		{
			countText.text = Mathf.RoundToInt(Mathf.Lerp(from, target, elapsed / animationTime)).ToString();
			return;
		}
		animating = false;
		from = target;
		countText.text = target.ToString();
		OnAnimationEnd?.Invoke(new Item(itemId, target));
	}
}
