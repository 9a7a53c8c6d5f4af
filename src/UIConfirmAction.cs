/*
 * A single confirmation dialog with a localised question and two buttons. Init replaces both
 * buttons' listeners, so each button first closes the window and then runs only the callback from
 * the latest Init call.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UIConfirmAction : WindowBase
{
	public static UIConfirmAction Instance;

	public Button CancelButton;
	public Button ConfirmButton;
	public Text Question;

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	public void Init(UnityEngine.Events.UnityAction onConfirm, UnityEngine.Events.UnityAction onCancel = null, string questionTag="")
	{
		// questionTag is looked up through Language.Get rather than shown as given.
		Question.text = Language.Get(questionTag);

		ConfirmButton.onClick.RemoveAllListeners();
		ConfirmButton.onClick.AddListener(() => { Close(); });
		ConfirmButton.onClick.AddListener(onConfirm);

		CancelButton.onClick.RemoveAllListeners();
		CancelButton.onClick.AddListener(() => { Close(); });
		CancelButton.onClick.AddListener(onCancel);
	}

	public override void OnOpen()
	{
		Instance.gameObject.SetActive(true);
	}

	public override void OnClose()
	{
		Instance.gameObject.SetActive(false);
	}
}
