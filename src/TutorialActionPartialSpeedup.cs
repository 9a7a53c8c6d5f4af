using Mimenia.SDK.Entities;

/// <summary>
/// The speed-up a tutorial gives away: only the queue's current job is finished, free of charge; the jobs queued after it
/// keep their own waiting time.
/// </summary>
public static class TutorialActionPartialSpeedup
{
	public static void DoSpeedup(ComponentJobQueueData _job)
	{
		_job.DoCurrentJob();
	}
}
