/*
 * Shows a job's remaining time as digits on text fields, following one job queue at a time. Set
 * hands over a queue: any earlier queue is unhooked first, and a null queue leaves the timer
 * hidden. Otherwise the object is shown, listens to the queue's begin, update and finish events
 * and draws the current job at once. Unsubscribe unhooks and hides it, and a finished job shows
 * zero.
 */
using UnityEngine;
using Mimenia.SDK.Entities;
using UnityEngine.UI;

using Mimenia.SDK.Tools;




public class FestivalTimer : MonoBehaviour
{

	/// <summary>
	/// Needs at least as many entries as Clocks.SecToArray returns parts, since each part goes to
	/// digit[i].
	/// </summary>
	[SerializeField] private Text[] digit;

	private ComponentJobQueueData _jobData;


	public void Set (ComponentJobQueueData jobData)
	{
		Subscribe(jobData);
	}

	private void Subscribe (ComponentJobQueueData jobData)
	{
		Unsubscribe();

		_jobData = jobData;

		if (_jobData == null)
			return;
		
		// включаем
		gameObject.SetActive(true);
      
		_jobData.OnProduceUpdate += JobUpdate;
		_jobData.OnProduceBegin += JobBegin;
		_jobData.OnProduceFinish += JobFinish;
        
		// обновляем
		JobBegin(_jobData,_jobData.GetCurrentJob());
	}
    
	public void Unsubscribe ()
	{
        
		if (_jobData == null)
			return;
		// отписываемся 
		_jobData.OnProduceUpdate -= JobUpdate;
		_jobData.OnProduceBegin -= JobBegin;
		_jobData.OnProduceFinish -= JobFinish;
        
		_jobData = null;
		// выключаем
		gameObject.SetActive(false);

	}
    
	void JobBegin (ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		// With no current job the digits keep whatever they showed before.
		if (_entityJob == null)
			return;

		// обновляем 
		JobUpdate(_componentJobQueueData, _entityJob);
	}

	void JobUpdate (ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		SetProgress(_entityJob.Timer);
	}

	void JobFinish (ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		SetProgress(0);
	}

	void SetProgress (int time)
	{
		int[] parts = Clocks.SecToArray(time);

		for (int i = 0; i < parts.Length; i++)
		{
			digit[i].text = "" + parts[i];
		}
	}
}
