using System;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Garbage lying on the map: a tap collects it (EntityCollectable.Collect: a life each tap), and once its
	/// last life is gone it is cleared from the map and OnRemoved tells the quests that count it.
	/// </summary>
	public class EntityGarbage : EntityCollectable
	{
		public static event Action<EntityGarbage> OnRemoved;

		protected override void Init()
		{
			base.Init();
			ComponentMapObjectData map = GetData<ComponentMapObjectData>();
			if (map != null)
				map.OnSelectSecond += OnTapped;
		}

		private void OnTapped(bool _isMine)
		{
			if (_isMine && Lives > 0 && Collect() && Lives <= 0)
				OnRemoved.Execute(this);
		}
	}
}
