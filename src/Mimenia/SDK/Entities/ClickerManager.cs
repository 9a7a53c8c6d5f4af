using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// The clickers of the map (EntityClicker): a tap on an active one pays Reward to its player, and it
	/// becomes active again RestoreTime seconds later (each frame, the clickers that can be tapped are shown active). A scene object.
	/// </summary>
	public class ClickerManager : MonoBehaviour
	{
		public static ClickerManager Instance;

		public Item Reward = new Item(0, 0);

		[Tooltip("Seconds until a clicker can be tapped again")]
		public float RestoreTime = 60f;

		private void Awake()
		{
			Instance = this;
		}

		/// <summary> Pays the reward for a tap on the clicker; false when it cannot be tapped now. </summary>
		public bool DoClick(EntityClicker _clicker)
		{
			if (!_clicker.IsAvailable || !_clicker.IsActive)
				return false;
			_clicker.Player.Items.AddItem(Reward, _clicker.ViewGameObject, StatisticTag.BUILDING);
			_clicker.IsAvailable = false;
			_clicker.Player.CallTimeout(() => Restore(_clicker), RestoreTime);
			return true;
		}

		/// <summary> A clicker that can be tapped is shown active. </summary>
		private void Update()
		{
			if (Player.Current == null)
				return;
			foreach (EntityBase entity in Player.Current.Entities.GetEntities(e => e is EntityClicker))
			{
				EntityClicker clicker = (EntityClicker)entity;
				if (clicker.IsAvailable && !clicker.IsActive)
					clicker.IsActive = true;
			}
		}

		private void Restore(EntityClicker _clicker)
		{
			if (_clicker == null || _clicker.Player == null)
				return;
			_clicker.IsAvailable = true;
		}
	}
}
