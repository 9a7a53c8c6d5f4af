using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.Tutorial {
	/// <summary>
	/// A stage that runs stages of its own. It shares the targets and weakness of its owner, and
	/// completes itself (advancing its owner) when its own stages are through.
	/// </summary>
	public abstract class TutorialBranch<T> : TutorialStage, ITutorialStageController where T : TutorialStage {
		public List<T> Stages = new List<T>();

		/// <summary> -1 while no stage runs. </summary>
		[NonSerialized] protected int stageIndex = -1;

		public TutorialStage currentStage {
			get { return stageIndex >= 0 && stageIndex < Stages.Count ? Stages[stageIndex] : null; }
			protected set { stageIndex = value == null ? -1 : Stages.IndexOf((T)value); }
		}

		List<EntityBase> ITutorialStageController.Targets { get { return Owner.Targets; } }
		List<GameObject> ITutorialStageController.UITargets { get { return Owner.UITargets; } }

		bool ITutorialStageController.IsWeak {
			get { return Owner.IsWeak; }
			set { Owner.IsWeak = value; }
		}

		public abstract event Action<ITutorialStageController> OnStartEvent;
		public abstract event Action<ITutorialStageController> OnStopEvent;

		public abstract void StateChange(TutorialStage _newStage);
		public abstract void TryContinue();

		/// <summary> Adds a stage at the end, made at run time on this GameObject. </summary>
		protected TStage AddStage<TStage>() where TStage : T {
			var stage = gameObject.AddComponent<TStage>();
			stage.Owner = this;
			Stages.Add(stage);
			return stage;
		}

		/// <summary> The stages are reset too, so the next run plays them again. </summary>
		public override void ResetComplete() {
			base.ResetComplete();
			foreach (var stage in Stages) {
				stage.ResetComplete();
			}
		}

		public override int GetCost() {
			int cost = 0;
			foreach (var stage in Stages) {
				cost += stage.GetCost();
			}
			return cost;
		}

		public List<ITutorialStage> GetStages() {
			var result = new List<ITutorialStage>(Stages.Count);
			foreach (var stage in Stages) {
				result.Add(stage);
			}
			return result;
		}

		public void RefreshLinks() {
			for (int i = Stages.Count - 1; i >= 0; --i) {
				if (Stages[i] == null) {
					Stages.RemoveAt(i);
					continue;
				}
				Stages[i].Owner = this;
				var nested = Stages[i] as ITutorialStageController;
				if (nested != null) {
					nested.RefreshLinks();
				}
			}
		}
	}
}
