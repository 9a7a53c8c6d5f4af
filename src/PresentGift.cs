using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
/// The gifts of a present on the map: the present jumps until the player taps it, then opens, and
/// its gifts are shown (UIGiftInterface) to be collected. A profile takes it once.
/// </summary>
[RequireComponent(typeof(Present))]
public class PresentGift : MonoBehaviour
{
	/// <summary>
	/// One gift: an item of the item database and how many.
	/// </summary>
	[System.Serializable]
	public class Gift
	{
		[Id(typeof(ItemDatabase))] public int id;
		public int count;
	}

	[SerializeField] private List<Gift> gifts = new List<Gift>();

	private Present present;
	private static bool taken;

	private void Awake()
	{
		present = GetComponent<Present>();
		PlayerData.SerializationSubscribe<bool>("present", _player => taken, (_player, _taken) => taken = _taken);
		Player.OnAfterLoaded += OnLoaded;
	}

	private void OnDestroy()
	{
		Player.OnAfterLoaded -= OnLoaded;
	}

	private void OnLoaded(Player _player, bool _firstLoad)
	{
		if (!_player.IsCurrent()) return;
		present.gameObject.SetActive(!taken);
		present.OnTakeReward = taken ? (System.Action)null : Take;
		if (!taken) present.SetJumping();
	}

	private void Take()
	{
		taken = true;
		StartCoroutine(Open());
	}

	private IEnumerator Open()
	{
		yield return present.OpenUp();
		UIGiftInterface.Show(gifts.ConvertAll(_gift => new Item(_gift.id, _gift.count)));
		present.gameObject.SetActive(false);
	}
}
