using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Finishes the producer's running job for its gem price (GamePricing); when the gems are short the bank opens.
/// </summary>
public class UISpeedUp : WindowBase, ITargetedWindow
{
	[SerializeField]
	private Button speedUpButton;
	[SerializeField]
	private Text priceText;
	[SerializeField]
	private Text timeText;

	private ComponentJobQueueData queue;

	protected override void Awake()
	{
		// Registers the click handler before the base window setup runs.
		speedUpButton.onClick.AddListener(SpeedUp);

		base.Awake();
	}

	/// <summary>
	/// Opens for an entity whose queue runs a job; false otherwise.
	/// </summary>
	public override bool Open(EntityBase _entity)
	{
		var data = _entity != null ? _entity.GetData<ComponentJobQueueData>() : null;
		if (data == null || !data.GotJob())
			return false;
		queue = data;
		Refresh();
		return base.Open(_entity);
	}

	public EntityBase[] GetTargets()
	{
		return queue != null ? new[] { queue.Entity } : new EntityBase[0];
	}

	private void Update()
	{
		if (IsOpened)
			Refresh();
	}

	private void Refresh()
	{
		var job = queue.GetCurrentJob();
		if (job == null)
		{
			Close();
			return;
		}
		priceText.text = GamePricing.SpeedUpPrice(queue).ToString();
		timeText.text = Clocks.SecToTime(job.endingTime - Clocks.time);
	}

	private void SpeedUp()
	{
		if (queue.SpeedUp())
			Close();
		else
			UIBank.ShowGem(StatisticTag.SPENDIAMONDS);
	}
}
