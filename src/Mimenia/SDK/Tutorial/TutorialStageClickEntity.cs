/*
 * Completes a tutorial stage when the player selects any of the owner's targets. Begin lets the
 * camera move only toward those targets and subscribes to the select event of each target's
 * map-object data, choosing the first or second event by HighPriority. End lifts the camera
 * allowance and removes the same subscriptions.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    public class TutorialStageClickEntity : TutorialCondition
    {
        /// <summary>
        /// Если установить галочку, то нажатие будет срабатывать при любом клике.
        /// Если оставить false, то только при клике, который открывает интерфейс.
        /// </summary>
        [Tooltip("Если установить галочку, то нажатие будет срабатывать при любом клике. "+
                 "Если оставить false, то только при клике, который открывает интерфейс.")]
        public bool HighPriority;
        
        /// <summary>
        /// Map objects actually subscribed, kept so End removes exactly these; null before Begin
        /// and after End.
        /// </summary>
        private List<ComponentMapObjectData> SubscribedTo;
        
        public const string Name = "Conditions/OnEntityClick";
        public const string Description = "Ждёт нажатия на любую из целей.";
        
        protected override void Begin() {
            // With no targets there is nothing to click, so the stage completes at once.
            if (Owner.Targets.Count == 0) {
                Complete();
                return;
            }

            SubscribedTo = new List<ComponentMapObjectData>();

            GameCamera.Allow(this, GameCamera.Restrictions.None, Owner.Targets, null);
            foreach (EntityBase target in Owner.Targets) {
                ComponentMapObjectData mapObject = target.GetData<ComponentMapObjectData>();
                //Count do not have to be the same - tut stage may check on selectables only
                if (mapObject == null)
                    continue;

                SubscribedTo.Add(mapObject);
                if (HighPriority)
                    mapObject.OnSelectFirst += OnFirstSelect;
                else 
                    mapObject.OnSelectSecond += OnSelect;
            }
        }

        protected override void End() {
            GameCamera.Disallow(this);
            
            if (SubscribedTo != null) {
                foreach (ComponentMapObjectData mapObject in SubscribedTo) {
                    // HighPriority must keep the value it had at Begin, or the handler is removed
                    // from the wrong event.
                    if (HighPriority)
                        mapObject.OnSelectFirst -= OnFirstSelect;
                    else 
                        mapObject.OnSelectSecond -= OnSelect;
                }
            }
            SubscribedTo = null;
        }

        /// <summary>
        /// Completes the stage and passes the incoming flag back unchanged as the handler's result.
        /// </summary>
        private bool OnFirstSelect(bool _isMine) {
            Complete();
            return _isMine;
        }
        
        private void OnSelect(bool _isMine) {
            Complete();
        }
    }
}
