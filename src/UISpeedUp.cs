using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UISpeedUp : WindowBase
{
	[SerializeField]
	private Button speedUpButton;

	protected override void Awake()
	{
		// Registers the click handler before the base window setup runs.
		speedUpButton.onClick.AddListener(SpeedUp);

		base.Awake();
	}

	private void SpeedUp()
	{
	}
}
