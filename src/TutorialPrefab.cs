/*
 * Runs its stage list in order as one branch stage. Begin snapshots the authored list and starts
 * the first stage. Each finished stage calls TryContinue, which ends it and starts the next,
 * skipping stages already complete. After the last stage a subclass hook decides whether to
 * continue, repeat its check or pause. End stops the current stage, removes this branch's camera
 * blocks and permissions, raises OnStopEvent and restores the snapshot, destroying any stages
 * added meanwhile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Tutorial;

/// <summary> Линейное выполнение определённого списка событий. </summary>
public class TutorialPrefab : TutorialBranch<TutorialStage> {
	public new const string Name = "Branch/Linear";

	protected string instanceName {
		get {
			var actions = Root as QuestActions;
			if (actions != null) {
				// For a quest root, the name joins the quest id, the root's index in its orders
				// (or -1 with no orders) and the autoname. For a tutorial root it uses the first
				// four characters of the tutorial's name.
				return actions.OwnerQuest.id + "_" + (actions.Orders != null ? actions.Orders.Acts.IndexOf(actions) : -1) + "_" + Autoname();
			}
			var tutorial = Root as TutorialBase;
			if (tutorial != null) {
				return tutorial.name.Substring(0, 4) + "_" + Autoname();
			}
			return name;
		}
	}

	public override event Action<ITutorialStageController> OnStartEvent;
	public override event Action<ITutorialStageController> OnStopEvent;

	protected TutorialAction AddDialog(StringLocale _string, bool _hideNextButton, UITutorialInterface.TutorialPosition _position = UITutorialInterface.TutorialPosition.TopLeft, bool _doNotWait = false, GameObject _speaker = null) {
		// An unassigned string adds a weak dialog-close stage instead of a dialog.
		if (!_StringLocale.IsAssigned(_string)) {
			var closeAction = AddStage<TutorialStageDialogClose>();
			closeAction.Weak = true;
			return closeAction;
		}
		var action = AddStage<TutorialStageDialog>();
		action.SpeakerObject = _speaker;
		action.Text = _string;
		action.HideNextButton = _hideNextButton;
		action.Position = _position;
		action.DoNotWait = _doNotWait;
		return action;
	}

	protected void AddPause() {
		AddStage<TutorialActionPause>();
	}

	public override int GetCost() {
		if (IsPlaying) {
			// While playing, the snapshot taken in Begin is checked instead of the live list. A
			// branch with no stages reports a cost of 2.
			return sourceStages != null && sourceStages.Count > 0 ? base.GetCost() : 2;
		} else {
			return Stages.Count > 0 ? base.GetCost() : 2;
		}
	}

	protected sealed override void Begin() {
		sourceStages = new List<TutorialStage>(Stages);
		OnStartEvent.Execute(this);
		OnBegin();
		if (Stages.Count == 0 && ContinueOnEmpty()) {
			TryContinue();
		} else {
			paused = false;
			stageIndex = 0;
			if (currentStage != null) {
				currentStage.StageBegin();
			}
		}
	}

	/// <summary> Продолжать выполнение туториала даже при пустом списке действий. </summary>
	protected virtual bool ContinueOnEmpty() {
		return true;
	}

	protected sealed override void End() {
		if (currentStage != null) {
			currentStage.StageEnd();
		}
		GameCamera.Disallow(this);
		GameCamera.Unblock(this);
		OnEnd();
		OnStopEvent.Execute(this);
		currentStage = null;

		if (sourceStages != null) {
			for (int i = Stages.Count - 1; i >= 0; i--) {
				if (!sourceStages.Contains(Stages[i])) {
					Stages[i].Destroy();
				}
			}
			Stages.Clear();
			Stages.AddRange(sourceStages);
			sourceStages = null;
		}
	}

	protected virtual void OnBegin() { }
	protected virtual void OnEnd() { }

	protected enum StateRes {
		Continue,
		Repeat,
		Stop
	}

	protected virtual StateRes OnStageChangedLast() {
		return StateRes.Continue;
	}

	protected virtual void OnStageChanged(TutorialStage _completeStage) { }

	public override void StateChange(TutorialStage _newStage) {
		if (currentStage != null) {
			currentStage.StageEnd();
			OnStageChanged(currentStage);
		}
		currentStage = _newStage;
		// Stages after the current index are marked incomplete so they run again when reached.
		for (int i = stageIndex + 1, imax = Stages.Count; i < imax; i++) {
			Stages[i].ResetComplete();
		}
		if (currentStage != null) {
			currentStage.StageBegin();
		} else {
			currentStage = null;
			Complete();
		}
	}

	public override void TryContinue() {
		if (!paused) {
			if (!ReferenceEquals(currentStage, null)) {
				currentStage.StageEnd();
				OnStageChanged(currentStage);
				stageIndex++;
			}
			// OnStageChangedLast is called again while it returns Repeat. Stop pauses the branch,
			// so the next TryContinue skips ending a stage, resumes at the current index and
			// completes the branch unless stages were added.
			if (stageIndex == Stages.Count) {
				StateRes result;
				do {
					result = OnStageChangedLast();
				} while (result == StateRes.Repeat);
				if (result == StateRes.Stop) {
					paused = true;
					return;
				}
			}
		}

		paused = false;
		if (stageIndex >= 0 && stageIndex < Stages.Count) {
			currentStage = Stages[stageIndex];
			// An already-complete stage is skipped by moving to the next index and recursing.
			if (currentStage.IsComplete) {
				stageIndex++;
				TryContinue();
			} else {
				currentStage.StageBegin();
			}
		} else {
			currentStage = null;
			Complete();
		}
	}

	private bool paused = false;
	private List<TutorialStage> sourceStages;
}
