using System;
using Mimenia.SDK.Entities;

/// <summary>
/// Interface events that map objects listen to: a producer's recipe drag starting and ending.
/// </summary>
public static class UIEventManager {
	public static event Action<EntityBase> OnProducerDragStart;
	public static event Action onReciepeDragEnd;

	public static void ProducerDragStart(EntityBase _entity) {
		OnProducerDragStart?.Invoke(_entity);
	}

	public static void ReciepeDragEnd() {
		onReciepeDragEnd?.Invoke();
	}
}
