/*
 * Runs a tutorial as an ordered list of stages. Begin marks it playing and starts the first stage,
 * and TryContinue moves on once the current stage reports it is complete. StateChange jumps to any
 * stage, while Stop and Break end the current stage and release the floating GUI and the camera
 * for this owner. TutorialBase keeps the stage index and the static Active list, which the
 * handlers added in its constructor keep in step with the start and stop events. Tutorial adds the
 * Existing registry, auto-start on player load and the Tutorials play count, which the weak flag
 * lowers while a playthrough is weak.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// Subclass that reports begin and end to Tutorials and to the global key events, and can start
    /// itself when the current player's profile loads.
    /// </summary>
    [Serializable]
    [ExecuteInEditMode]
    public sealed class Tutorial : TutorialBase
    {
        [SerializeField]
        [Tooltip("Если true, то будет автоматически запущен при загрузке профиля игрока.")]
        private AutoStartType AutoStart = AutoStartType.None;
        /// <summary>
        /// Passed as the argument of the global begin and end events.
        /// </summary>
        public string SavegameKey = string.Empty;
        public static event Action<string> OnGlobalTutorialBegin;
        public static event Action<string> OnGlobalTutorialEnd;
        
        /// <summary>
        /// Every enabled Tutorial: OnEnable adds it and OnDisable removes it.
        /// </summary>
        public static readonly List<Tutorial> Existing = new List<Tutorial>();
        /// <summary>
        /// Adjusts the Tutorials play count only when the flag really changes and Tutorials reports
        /// this tutorial as playing. Turning weak subtracts one and turning strong adds it back;
        /// for example, a count of 3 while playing drops to 2 when set weak and returns to 3 when
        /// set strong. The base flag is set in every case.
        /// </summary>
        public override bool IsWeak {
            set {
                if (isWeak != value) {
                    if (Tutorials.IsPlaying(this)) {
                        if (value)
                            Tutorials.PlayeCountSet(this, Tutorials.PlayCount(this) - 1);
                        else
                            Tutorials.PlayeCountSet(this, Tutorials.PlayCount(this) + 1);
                    }
                }

                base.IsWeak = value;
            }
        }

        /// <summary>
        /// True if either the base flag is set or Tutorials reports this tutorial as playing.
        /// </summary>
        public override bool IsPlaying() { return base.IsPlaying() || Tutorials.IsPlaying(this); }

        /// <summary>
        /// Order: the key event, then Tutorials.Begin, then the base call, which raises
        /// OnStartEvent and so adds this to Active.
        /// </summary>
        protected override void OnBegin() {
            if (OnGlobalTutorialBegin != null)
                OnGlobalTutorialBegin(SavegameKey);
            Tutorials.Begin(this);
            base.OnBegin();
        }

        /// <summary>
        /// Mirrors OnBegin: the key event, then Tutorials.Stop, then the base stop event, which
        /// removes this from Active.
        /// </summary>
        protected override void OnStop() {
            if (OnGlobalTutorialEnd != null)
                OnGlobalTutorialEnd(SavegameKey);
            Tutorials.Stop(this);
            base.OnStop();
        }

        /// <summary>
        /// Subscribes to player loads before the base call refreshes the stage links.
        /// </summary>
        protected override void OnEnable() {
            Player.OnAfterLoaded += OnLoad;
            Existing.Add(this);
            base.OnEnable();
        }

        private void OnDisable() {
            Player.OnAfterLoaded -= OnLoad;
            Existing.Remove(this);
        }

        /// <summary>
        /// Applies the auto-start rules for the current player as a non-first load; does nothing
        /// while already playing.
        /// </summary>
        public void TryBegin() {
            if (!IsPlaying())
                OnLoad(Player.Current, false);
        }

        /// <summary>
        /// Starts only for the current player. EveryTime starts on every load, while Once starts
        /// only while the play count is 0, so after one counted playthrough it no longer starts
        /// itself.
        /// </summary>
        private void OnLoad(Player _player, bool _isFirstLoad) {
            if (_player.IsCurrent()) {
                if (AutoStart == AutoStartType.EveryTime ||
                    AutoStart == AutoStartType.Once && Tutorials.PlayCount(this) == 0) {
                    Begin();
                }
            }
        }

        #region SubClasses

        private enum AutoStartType
        {
            None = 0,
            EveryTime = 1,
            Once = 2
        }

        #endregion
    }

    /// <summary>
    /// Stage controller that holds the ordered stages, the current index and the target lists that
    /// stages reach through Owner.
    /// </summary>
    [Serializable]
    [ExecuteInEditMode]
    public class TutorialBase : MonoBehaviour, ITutorialStageController
    {
        public List<TutorialStage> Stages = new List<TutorialStage>();
        /// <summary>
        /// -1 means no current stage; Stage reads null for -1 and for any index at or past
        /// Stages.Count.
        /// </summary>
        [NonSerialized] protected int stageIndex = -1;
        protected readonly List<EntityBase> targets = new List<EntityBase>();
        protected readonly List<GameObject> uiTargets = new List<GameObject>();

        /// <summary>
        /// Tutorials that have started and not yet stopped, kept by the handlers that the
        /// constructor adds to the start and stop events.
        /// </summary>
        public static readonly List<TutorialBase> Active = new List<TutorialBase>(5);
        
        public static event Action<TutorialBase> OnGlobalStartEvent;
        public static event Action<TutorialBase> OnGlobalStopEvent;
        public static event Action<TutorialBase, int> OnGlobalContinueEvent;
        public static event Action<TutorialBase, TutorialStage> OnGlobalStageBegin;
        public static event Action<TutorialBase, TutorialStage> OnGlobalStageEnd;
        public event Action<ITutorialStageController> OnStartEvent;
        public event Action<ITutorialStageController> OnStopEvent;

        /// <summary>
        /// Backing field; Begin and Break write it directly, which bypasses the play-count
        /// adjustment in the Tutorial setter.
        /// </summary>
        protected bool isWeak;
        
        public virtual bool IsWeak {
            get { return isWeak; }
            set { isWeak = value; }
        }

        [CanBeNull]
        public TutorialStage Stage {
            get { return stageIndex >= 0 && stageIndex < Stages.Count ? Stages[stageIndex] : null; }
            // A stage that is not in Stages gives index -1 through IndexOf, so Stage then reads as
            // null.
            private set {
                if (value == null)
                    stageIndex = -1;
                else
                    stageIndex = Stages.IndexOf(value);
            }
        }

        public ITutorialStageController Root {
            get { return this; }
        }

        public List<EntityBase> Targets { get { return targets; } }
        public List<GameObject> UITargets { get { return uiTargets; } }
        public TutorialStage currentStage { get { return Stage; } }
        
        
        /// <summary>
        /// Created on first access.
        /// </summary>
        List<Func<bool>> conditions;
        public List<Func<bool>> Conditions {
            get { return conditions ?? (conditions = new List<Func<bool>>()); }
        }

        /// <summary>
        /// Each instance registers its own handlers so that Active and the global start and stop
        /// events follow this instance's start and stop events.
        /// </summary>
        public TutorialBase() {
            OnStartEvent += _t => { Active.Add(this); OnGlobalStartEvent.Execute(this); };
            OnStopEvent += _t => { Active.Remove(this); OnGlobalStopEvent.Execute(this); };
        }

        private bool isPlaying;

        public virtual bool IsPlaying() { return isPlaying; }
        protected virtual void OnBegin() { if (OnStartEvent != null) OnStartEvent(this); }
        public void Begin() {
            // With no stages, or when already playing, it raises the stop event and returns
            // without changing any state.
            if (Stages.Count == 0 || IsPlaying()) {
                OnStopEvent.Execute(this);
                return;
            }

            // The targets are cleared before OnBegin, so begin handlers and the first stage start
            // from an empty target list.
            isWeak = false;
            isPlaying = true;
            Targets.Clear();
            OnBegin();
            // The index is set only after OnBegin; if the first entry is null, Stage reads null
            // and the tutorial stops at once.
            stageIndex = 0;
            if (Stage != null) {
                OnGlobalStageBegin.Execute(this, Stage);
                Stage.StageBegin();
            } else
                Stop();
        }

        protected virtual void OnStop() { if (OnStopEvent != null) OnStopEvent(this); }
        public void Stop() {
            if (!IsPlaying())
                return;

            FloatingGUI.SetActive();
            if (Stage != null) {
                OnGlobalStageEnd.Execute(this, Stage);
                Stage.StageEnd();
            }
            Stage = null;
            // Cleared through the property before OnStop, where Tutorial calls Tutorials.Stop, so
            // a weak playthrough that reaches Stop can get its play count back through the
            // override.
            IsWeak = false;
            isPlaying = false;
            FloatingGUI.Hide(this);
            OnStop();
            GameCamera.Unblock(this);
            GameCamera.Disallow(this);
        }

        /// <summary>
        /// Break before finish
        /// </summary>
        public void Break() {
            if (!IsPlaying())
                return;

            // Setting weak first means a tutorial that is broken off does not keep its play count;
            // the field is cleared after, not the property, so the count is not given back.
            // OnStop is not called, so stop events never fire.
            IsWeak = true;
            FloatingGUI.SetActive();
            if (Stage != null) {
                OnGlobalStageEnd.Execute(this, Stage);
                Stage.StageEnd();
            }
            Stage = null;
            isWeak = false;
            isPlaying = false;
            FloatingGUI.Hide(this); 
            GameCamera.Unblock(this);
            GameCamera.Disallow(this);
        }

        /// <summary>
        /// Permanently halts + removes this tutorial
        /// </summary>
        public void Destroy() {
            // Clearing the handlers first means Stop raises none of this instance's stop handlers
            // before the GameObject is destroyed.
            OnStopEvent = null;
            Stop();
            Destroy(gameObject);
        }

        /// <summary>
        /// Perform manual setting of next stage. Useful for additional transitions diagrams + conditions.
        /// </summary>
        /// <param name="_newStage"></param>
        public void StateChange(TutorialStage _newStage) {
            if (Stage != null) {
                OnGlobalStageEnd.Execute(this, Stage);
                Stage.StageEnd();
            }
            Stage = _newStage;
            // Stages after the new one are reset so that jumping back makes them run again. For
            // example, with stages A, B, C and D, a jump to B resets C and D. If the new stage is
            // not in Stages, the index becomes -1, every stage is reset and the tutorial stops.
            for (int i = stageIndex + 1; i < Stages.Count; ++i)
                Stages[i].ResetComplete();
            if (Stage != null) 
                Stage.StageBegin();
            else
                Stop();
        }

        /// <summary>
        /// Checks Stage.IsComplete() and switches to next stage, or stops if last stage has been completed
        /// </summary>
        public void TryContinue() {
            // Nothing happens unless the current stage reports that it is complete.
            if (Stage == null || !Stage.IsComplete)
                return;
            OnGlobalStageEnd.Execute(this, Stage);
            Stage.StageEnd();
            // Moving past the last stage makes Stage null, which stops the tutorial. With 3
            // stages, completing index 2 sends the continue event index 3.
            stageIndex++; 
            OnGlobalContinueEvent.Execute(this, stageIndex);
            if (Stage != null)
                Stage.StageBegin();
            else
                Stop();
        }
        
        protected virtual void OnEnable() {
            RefreshLinks();
        }

        /// <summary>
        /// Copies the stages into a new list typed as the interface, so changes to the result leave
        /// Stages unchanged.
        /// </summary>
        public List<ITutorialStage> GetStages() {
            List<ITutorialStage> result = new List<ITutorialStage>(Stages.Count);
            foreach (TutorialStage tutorialStage in Stages)
                result.Add(tutorialStage);

            return result;
        }

        public void RefreshLinks() {
            // Walks backwards so that RemoveAt on a null entry does not shift entries still to be
            // visited. Each remaining stage gets this as its Owner, and nested controllers refresh
            // their own stages.
            for (int i = Stages.Count - 1; i >= 0; --i) {
                TutorialStage stage = Stages[i];
                if (stage == null) {
                    Stages.RemoveAt(i);
                    continue;
                }
                stage.Owner = this;
                ITutorialStageController nested = stage as ITutorialStageController;
                if (nested != null)
                    nested.RefreshLinks();
            }
        }

        public Transform GetNode() { return transform; }

        /// <summary>
        /// Sum of every stage's cost; an empty list gives 0.
        /// </summary>
        public int GetCost() {
            int cost = 0;
            foreach (TutorialStage tutorialStage in Stages) 
                cost += tutorialStage.GetCost();

            return cost;
        }
    }
}
