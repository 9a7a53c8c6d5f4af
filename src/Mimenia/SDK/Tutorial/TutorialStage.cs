/*
 * Base for one tutorial step that lives as a component. A controller starts the step with
 * StageBegin, and the step's Begin does the work. Complete or CompleteDelayed then marks the step
 * done and calls TryContinue on the owning controller so it can move on. StageEnd clears the
 * playing flag and removes the per-frame StageUpdate handler that EnableUpdate may have added. The
 * display name is customName or, when that is empty, the last slash-separated segment of the
 * type's static Name constant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.Tutorial {
	public abstract class TutorialStage : MonoBehaviour, ITutorialStage {
		[NonSerialized]
		public ITutorialStageController Owner;

		[NonSerialized]
		public TutorialStageView View;

		public new const string Name = "";
		public new const string Description = "";

		[HideInInspector]
		public string customName;

		public ITutorialStageController Root {
			get {
				return Owner != null ? Owner.Root : null;
			}
		}

		protected virtual List<EntityBase> Targets { get { return Owner.Targets; } }
		protected virtual List<GameObject> UITargets { get { return Owner.UITargets; } }

		public bool IsComplete { get; protected set; }
		public bool IsPlaying { get; protected set; }

		public virtual void ResetComplete() {
			IsComplete = false;
		}

		/// <summary>
		/// The IsComplete guard means repeated calls advance the controller at most once. If Owner
		/// was never set, this searches the controller components on the same object for one whose
		/// stage list contains this stage. It advances only when this is the owner's current stage
		/// or no stage is current.
		/// </summary>
		protected void Complete() {
			if (IsComplete) {
				return;
			}
			IsComplete = true;
			if (Owner == null) {
				Debug.LogError("Owner is not assigned: " + name);
				var comps = GetComponents<ITutorialStageController>();
				foreach (var comp in comps) {
					if (comp.GetStages().Contains(this)) {
						Owner = comp;
						break;
					}
				}
				if (Owner == null) {
					Debug.LogError("Owner not found in components!");
					return;
				}
			}
			if (Owner.currentStage == this || Owner.currentStage == null) {
				Owner.TryContinue();
			}
		}
		protected void CompleteDelayed(float _time = 0f) {
			if (IsComplete) {
				return;
			}
			if (Player.Current.isActiveAndEnabled) {
				Player.Current.StartCoroutine(completeDelayed(_time));
			}
		}
		/// <summary>
		/// IsComplete is set before the wait, so a Complete call during the delay returns early and
		/// only this routine advances the owner.
		/// </summary>
		private IEnumerator completeDelayed(float _time = 0f) {
			IsComplete = true;
			yield return _time >= 0f ? new WaitForSeconds(_time) : null;
			Owner.TryContinue();
		}

		protected void EnableUpdate() {
			Tutorials.OnUpdate += StageUpdate;
		}

		public static event Action<TutorialStage> OnStageBegin;

		public void StageBegin() {
			IsPlaying = true;
			IsComplete = false;
			OnStageBegin.Execute(this);
			Begin();
		}

		public void StageEnd() {
			IsPlaying = false;
			IsComplete = true;
			Tutorials.OnUpdate -= StageUpdate;
			End();
		}

		protected virtual void Reset() {
			hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
		}
		protected virtual void Begin() { }
		protected virtual void StageUpdate() { }
		protected virtual void End() { }

		public void Destroy() {
			DestroyImmediate(this, true);
		}

		public abstract int GetCost();

		protected virtual string Autoname() {
			// The lookup uses the runtime type, so it reads the subclass's Name constant:
			// "Camera/Move" gives "Move", and a name with no slash is returned whole.
			var nameParts = GetType().GetStaticFieldValue<string>("Name", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).Split('/');
			return nameParts[nameParts.Length - 1];
		}

		public new string name {
			get {
				if (!string.IsNullOrEmpty(customName)) {
					return customName;
				}
				return Autoname();
			}
			set { customName = value; }
		}
	}
}
