using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// One act of a quest: its steps (QuestLogic) run side by side, and the act is complete when all of them are.
/// It is the root that its steps (quest steps and tutorial branches) answer to.
/// </summary>
public class QuestActions : MonoBehaviour, ITutorialStageController
{
	/// <summary> What a step shows in the quest window: its text, hint, icon and progress. </summary>
	public class Objective
	{
		public readonly QuestLogic Logic;
		public readonly string Text;
		public readonly string Hint;
		public readonly Sprite Icon;
		public readonly int Progress;
		public readonly int Max;
		private readonly bool done;

		public bool IsComplete => done || Logic != null && Logic.IsComplete;

		public Objective(QuestLogic _logic, string _text, string _hint, Sprite _icon, int _progress, int _max)
		{
			Logic = _logic;
			Text = _text;
			Hint = _hint;
			Icon = _icon;
			Progress = _progress;
			Max = _max;
			done = _progress >= _max;
		}

		public Objective(QuestLogic _logic, string _text, string _hint, int _progress, int _max) : this(_logic, _text, _hint, null, _progress, _max) { }

		public Objective(QuestLogic _logic, string _text, int _progress, int _max) : this(_logic, _text, null, null, _progress, _max) { }

		public Objective(QuestLogic _logic, string _text, bool _done) : this(_logic, _text, null, null, _done ? 1 : 0, 1) { }
	}

	public List<TutorialStage> Stages = new List<TutorialStage>();

	[NonSerialized]
	public QuestInfo OwnerQuest;

	/// <summary> The quest whose act this is; null for an act on its own. </summary>
	[NonSerialized]
	public QuestActionsOrder Orders;

	private readonly List<EntityBase> targets = new List<EntityBase>();
	private readonly List<GameObject> uiTargets = new List<GameObject>();

	public List<EntityBase> Targets => targets;
	public List<GameObject> UITargets => uiTargets;
	public ITutorialStageController Root => this;

	/// <summary> All steps run at once, so none is the current one. </summary>
	public TutorialStage currentStage => null;

	/// <summary> Quests never block saving. </summary>
	public bool IsWeak { get; set; } = true;

	public bool IsPlaying { get; private set; }

	public bool IsComplete => Stages.TrueForAll(s => s.IsComplete);

	public event Action<ITutorialStageController> OnStartEvent;
	public event Action<ITutorialStageController> OnStopEvent;

	/// <summary> Picks the steps' targets for a newly given act; false when a step cannot be done now or is too easy. </summary>
	public bool Generate()
	{
		RefreshLinks();
		foreach (TutorialStage stage in Stages)
		{
			QuestLogic logic = stage as QuestLogic;
			if (logic != null)
			{
				logic.Generate();
				if (logic.ShouldAbandon())
				{
					return false;
				}
			}
		}
		return true;
	}

	public void Begin()
	{
		RefreshLinks();
		IsPlaying = true;
		OnStartEvent.Execute(this);
		foreach (TutorialStage stage in Stages)
		{
			QuestLogic logic = stage as QuestLogic;
			if (logic != null)
			{
				logic.onProgressUpdate = () => CBQuestManager.OnQuestUpdateProgress.Execute(this, logic);
			}
			stage.StageBegin();
		}
	}

	/// <summary> Stops the steps; _finished when the act was completed and rewarded. </summary>
	public void Stop(bool _finished)
	{
		if (!IsPlaying)
		{
			return;
		}
		IsPlaying = false;
		foreach (TutorialStage stage in Stages)
		{
			QuestLogic logic = stage as QuestLogic;
			if (logic != null)
			{
				logic.QuestEnd(_finished);
			}
			else if (stage.IsPlaying)
			{
				stage.StageEnd();
			}
		}
		OnStopEvent.Execute(this);
	}

	/// <summary> Marks the steps of an act finished before (a loaded quest) as complete. </summary>
	public void SetDone()
	{
		foreach (TutorialStage stage in Stages)
		{
			(stage as QuestLogic)?.SetDone();
		}
	}

	/// <summary> A step completed: it ends, and the quest's progress is reported. </summary>
	public void TryContinue()
	{
		foreach (TutorialStage stage in Stages)
		{
			if (stage.IsComplete && stage.IsPlaying)
			{
				stage.StageEnd();
				CBQuestManager.OnQuestUpdateProgress.Execute(this, stage as QuestLogic);
			}
		}
	}

	public List<Objective> GetObjectives()
	{
		List<Objective> result = new List<Objective>(Stages.Count);
		foreach (TutorialStage stage in Stages)
		{
			Objective objective = (stage as QuestLogic)?.GetObjectivesInfo();
			if (objective != null)
			{
				result.Add(objective);
			}
		}
		return result;
	}

	public List<ITutorialStage> GetStages()
	{
		return new List<ITutorialStage>(Stages);
	}

	public void RefreshLinks()
	{
		foreach (TutorialStage stage in Stages)
		{
			stage.Owner = this;
			ITutorialStageController nested = stage as ITutorialStageController;
			if (nested != null)
			{
				nested.RefreshLinks();
			}
		}
	}
}
