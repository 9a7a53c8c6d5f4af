using System;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The progress of a timed task: its title, the time left and the bar filling up, and a speed-up
/// button with its price, asked anew each frame as it falls with the time left. Closes when the time is up.
/// </summary>
public class UIProgressInterface : WindowBase
{
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text timeText;
	[SerializeField]
	private Image progressBar;
	[SerializeField]
	private Text speedUpPriceText;
	[SerializeField]
	private Button speedUpButton;

	private long finishTime;
	private int duration;
	private Action speedUp;
	private Func<int> price;

	protected override void Awake()
	{
		base.Awake();
		speedUpButton.onClick.AddListener(() => speedUp.Execute());
	}

	public void Open(long _finishTime, int _duration, string _title, Action _speedUp, Func<int> _price)
	{
		finishTime = _finishTime;
		duration = _duration;
		speedUp = _speedUp;
		price = _price;
		titleText.text = _title;
		if (Open())
			Refresh();
	}

	private void Update()
	{
		if (IsOpened)
			Refresh();
	}

	private void Refresh()
	{
		long left = finishTime - Clocks.time;
		if (left <= 0)
		{
			Close();
			return;
		}
		timeText.text = Clocks.SecToTime(left);
		progressBar.fillAmount = 1f - (float)left / duration;
		speedUpPriceText.text = price().ToString();
	}
}
