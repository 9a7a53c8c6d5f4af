using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;

/// <summary>
/// Base of the job steps: gathers the job queues of the targets (only those that can make Item, when one is set), points
/// at them, runs its own stages and completes once one of the queues passes CheckComplete.
/// </summary>
public abstract class TutorialPrefabJobAction : TutorialPrefab
{
	public ItemData Item;
	/// <summary> Leaves the open windows open when the step begins. </summary>
	public bool DoNotCloseWindow = false;

	private readonly List<ComponentJobQueueData> jobs = new List<ComponentJobQueueData>();

	protected abstract void Subscribe(Action _callThis);
	protected abstract void Unsubscribe();
	protected abstract bool CheckComplete(ComponentJobQueueData _job);

	protected virtual void ShowTapArrow()
	{
		if (jobs.Count > 0)
		{
			FloatingGUI.ArrowShow(Root, jobs[0].Entity, Vector3.up);
		}
	}

	protected override void OnBegin()
	{
		Subscribe(Check);
		jobs.Clear();
		foreach (var target in Owner.Targets)
		{
			var job = target.GetData<ComponentJobQueueData>();
			if (job != null && (Item == null || job.Settings.GetRecipe(Item) != null))
			{
				jobs.Add(job);
			}
		}
		if (jobs.Count == 0)
		{
			Debug.LogError("No targets or targets does not have Job component");
		}
		if (!DoNotCloseWindow)
		{
			GUIManager.Instance.CloseAllWindows(false);
		}
		ShowTapArrow();
		// A job may start or end while a window is still open, so the check also runs every frame.
		EnableUpdate();
	}

	protected override void StageUpdate()
	{
		Check();
	}

	/// <summary> The step's own stages are done: it ends only when a queue is ready, else it waits paused. </summary>
	protected override StateRes OnStageChangedLast()
	{
		return IsReady() ? StateRes.Continue : StateRes.Stop;
	}

	protected override void OnEnd()
	{
		Unsubscribe();
		FloatingGUI.Hide(Root);
		jobs.Clear();
	}

	private bool IsReady()
	{
		return jobs.Exists(CheckComplete);
	}

	private void Check()
	{
		if (IsPlaying && !IsComplete && IsReady())
		{
			Complete();
		}
	}
}
