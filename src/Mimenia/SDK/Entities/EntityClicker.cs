/*
 * A tappable map object that is either active (PRODUCE) or inactive (IDLE). A tap while active
 * goes to ClickerManager. A click it accepts reports a TAP_TO_CLICKER quest action and deactivates
 * the object. Serialize returns null and OnViewEnable is overridden empty.
 */
using Mimenia.SDK.Quests;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    public class EntityClicker : EntityGarbage
    {
        public bool IsAvailable;

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                // StateChange is called on every assignment, even when the value does not change.
                StateChange(value ? EntityState.PRODUCE : EntityState.IDLE);
            }
        }

        private ComponentMapObjectData map;

        protected override void Init()
        {
            base.Init();
            map = GetData<ComponentMapObjectData>();
            map.OnSelectFirst += OnTap;

            IsAvailable = true;
        }

        private bool OnTap(bool _b)
        {
            if (IsActive)
            {
                if (ClickerManager.Instance.DoClick(this))
                {
                    QuestManagerBasic.OnCompleteQuestType(QuestType.TAP_TO_CLICKER);
                    IsActive = false;
                }
                // While active, the tap counts as handled even if ClickerManager refuses the
                // click.
                return true;
            }
            return false;
        }

        protected override EntityState OnStateChanged(EntityState _newState)
        {
            // CurrentEntityState still holds the old state here. Entering IDLE from another state
            // plays "idle", and repeating IDLE plays "harvest". Entering PRODUCE plays "grow", and
            // repeating it plays "ready". The object is clickable only outside IDLE, and
            // default(EntityState) counts as IDLE.
            if (_newState == default(EntityState) || _newState == EntityState.IDLE)
            {
                anims.SwitchToState((CurrentEntityState != _newState)
                ? "idle" : "harvest");
                map.IsClickableSet(this, false, 0);
            }
            else
            {
                anims.SwitchToState((CurrentEntityState != _newState)
                    ? "grow" : "ready");
                map.IsClickableSet(this, true, 15);
            }

            return _newState;
        }

        protected override void OnViewEnable() { }
        public override JsonObject Serialize()
        {
            return null;
        }
    }
}
