/*
 * Stores the confirm and cancel callbacks given to Set, and Confirm or Cancel runs the matching
 * one.
 */
using UnityEngine;

public class ConfirmBubble : Bubble {
	[SerializeField]
	private BubbleButton confirmButton;
	[SerializeField]
	BubbleButton cancelButton;

	System.Action onConfirm;
	System.Action onCancel;

	public void Set( System.Action onConfirm, System.Action onCancel ) {
		this.onConfirm = onConfirm;
		this.onCancel = onCancel;
	}

	public void Confirm() {
		onConfirm.Execute();
	}

	public void Cancel() {
		onCancel.Execute();
	}
}
