/*
 * Animator component: its settings map byte state indexes to named animation states, and its
 * per-entity data plays those states on the Animator found in the entity's view. The data ignores
 * calls while no view is attached.
 */
using System;
using UnityEngine;


namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Because the attribute is present, ComponentBase.Init sets up update subscriptions from these
    /// UpdateEvent flags instead of taking the no-attribute path.
    /// </summary>
    [ComponentUpdate(UpdateEvent.Noone)]
    public class ComponentAnimator : ComponentBase<ComponentAnimatorSettings, ComponentAnimatorData>
    {
        public ComponentAnimator() : base() { }
        public override string NameShort()
        {
            return "ANIM";
        }

        public override string NameFull()
        {
            return "Animator";
        }
    }

    public class ComponentAnimatorSettings : ComponentSettingsBase
    {
        [SettingCategoryGlobal] public System.Collections.Generic.List<AnimState> States = new System.Collections.Generic.List<AnimState>();

        /// <summary>
        /// Returns the first state whose Index equals _index, or null when none matches, so a
        /// missing index is not an error.
        /// </summary>
        public AnimState? this[Byte _index]
        {
            get
            {
                int index = States.FindIndex(t => t.Index == _index);
                if (index < 0)
                {
                    return null;
                }

                return States[index];
            }
        }

    }

    /// <summary>
    /// ComponentDataBase.ApplyComponents reads this attribute and adds an Animator to the view when
    /// none is found among its children.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ComponentAnimatorData : ComponentDataBase<ComponentAnimator, ComponentAnimatorSettings>
    {
        private Animator animator;

        protected override void OnInit()
        {
            base.OnInit();

        }

        public override void OnViewEnable(EntityView _viewObject)
        {
            // The base call runs first, so ApplyComponents has had the chance to add an Animator
            // before this lookup, which also searches inactive children.
            base.OnViewEnable(_viewObject);
            animator = _viewObject.GetComponentInChildren<Animator>(true);
        }

        public override void OnStateChanged(Byte _stateIndex)
        {
            if (View == null)
            {
                return;
            }

            // For example, a state change to 3 plays the Name of the state whose Index is 3; for
            // an unknown index nothing is played.
            AnimState? state = Settings[_stateIndex];
            if (state == null)
            {
                return;
            }

            SwitchToState(state.Value.Name);
        }

        public void SwitchToState(string _animName)
        {
            if (View == null)
            {
                return;
            }
            animator.Play(_animName);
        }

        public void SetTrigger(string _trigger)
        {
            if (View != null)
            {
                animator.SetTrigger(_trigger);
            }
        }

        public void SetFloat(string _name, float _value)
        {
            if (View != null)
            {
                animator.SetFloat(_name, _value);
            }
        }

        public void SetInteger(string _name, int _value)
        {
            if (View != null)
            {
                animator.SetInteger(_name, _value);
            }
        }

        public void SetBool(string _name, bool _value)
        {
            if (View != null)
            {
                animator.SetBool(_name, _value);
            }
        }
    }
}
