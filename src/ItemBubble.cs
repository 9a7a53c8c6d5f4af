/*
 * A text bubble with an icon and two modes. In bonus mode, set up in OnEnable, the bubble hides
 * with its group when a camera drag ends. In recipe-cost mode it shows "-count" and hides its
 * parent group when a recipe drag ends. Each mode's Set unsubscribes the other mode's event.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;

public class ItemBubble : TextBubble {
	[SerializeField]
	Image icon;
	[SerializeField]
	Transform panesTransform;
	internal void Set( float bonus, Sprite sprite ) {
		icon.sprite = sprite;
		Set(bonus);
		panesTransform.localPosition = new Vector3(-1.5f, 0, 0);
		UIEventManager.onReciepeDragEnd -= OnReciepeDragEnd;
	}

	void OnEnable() {
		GameCamera.instance.onDragEnd += OnDragEnd;
	}

	void OnDisable() {
		GameCamera.instance.onDragEnd -= OnDragEnd;
	}

	void OnDragEnd() {
		GameCamera.instance.onDragEnd -= OnDragEnd;

		// The grandparent is the group, and the parent's name picks what to hide in it.
		var bubbleGroup = transform.parent != null ? transform.parent.parent : null;

		if(bubbleGroup != null)
			Bubbles.Hide(bubbleGroup, transform.parent.name );
	}
	public void SetReciept(int count, Sprite sprite) {
		panesTransform.localPosition = new Vector3(0, 0.5f, 0);
        GameCamera.instance.onDragEnd -= OnDragEnd;

        icon.sprite = sprite;
		Set("-"+count);
		 UIEventManager.onReciepeDragEnd += OnReciepeDragEnd;
	}

	void OnReciepeDragEnd() {
		UIEventManager.onReciepeDragEnd -= OnReciepeDragEnd;

		if(this != null && transform.parent != null) {
			Bubbles.Hide(transform.parent.GetComponent<BubbleGroup>());
		}
	}
}
