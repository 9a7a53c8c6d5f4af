/*
 * A window showing a given text: Show opens it and then sets the text, and the close button, wired
 * in Awake, closes it.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UISystemInfo : WindowBase
{
	[SerializeField] private Button closeButton;
	[SerializeField] private Text infoText;

	protected override void Awake()
	{
		closeButton.onClick.AddListener(() =>
		{
			Close();
		});
		base.Awake();
	}

	public void Show(string pInfo)
	{
		Open();
		infoText.text = pInfo;
	}
}
