using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using UnityEngine;

/// <summary>
/// Gem prices of finishing a wait at once: one gem per started minute still to wait, nothing once the
/// time has come.
/// </summary>
public static class GamePricing
{
	public const int SecondsPerGem = 60;

	public static int SpeedUpPrice(long _finishTime)
	{
		long left = _finishTime - Clocks.time;
		return left > 0 ? Mathf.CeilToInt(left / (float)SecondsPerGem) : 0;
	}

	/// <summary>
	/// The price of the job that the queue is running (0 without one).
	/// </summary>
	public static int SpeedUpPrice(ComponentJobQueueData _queue)
	{
		EntityJob job = _queue.GetCurrentJob();
		return job != null ? SpeedUpPrice(job.endingTime) : 0;
	}
}
