/*
 * A single edit panel with confirm and cancel buttons and a price label. Init replaces the
 * listeners, and the buttons do not close the panel themselves, so the callbacks must close it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Mimenia.SDK.GUI;

public class UIRoadEditInterface : WindowBase
{
	public static UIRoadEditInterface Instance;

	public Button CancelButton;
	public Button ConfirmButton;
    public Text PaymentText;

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	public void Init(UnityAction onConfirm, UnityAction onCancel)
	{
		ConfirmButton.onClick.RemoveAllListeners();
		ConfirmButton.onClick.AddListener(onConfirm);

		CancelButton.onClick.RemoveAllListeners();
		CancelButton.onClick.AddListener(onCancel);
	}

	public override void OnOpen()
	{
		Instance.gameObject.SetActive(true);
	}

    public void UpdateText(int payment)
    {
        // Shows the number as it is, with no formatting or currency.
        PaymentText.text = payment.ToString();
    }
}
