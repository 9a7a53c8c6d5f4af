/*
 * An abstract map object that can be collected a number of times (Lives). Each collection can use
 * up one required item. Item effects from OnCollect handlers are held between EffectDelayBegin and
 * EffectDelayEnd, then released with the view object attached. They are released after an optional
 * collect animation, or at once. The entity is destroyed when lives reach zero, with the view
 * shrinking out over 0.8 seconds. Remaining lives are saved under "lv".
 */
using System;
using System.Collections;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentMapObject), typeof(ComponentFilter), typeof(ComponentAnimator))]
    public abstract class EntityCollectable : EntityBase
    {
        /// <summary>
        /// A false result from the handlers cancels the collection before any item is removed or
        /// life spent.
        /// </summary>
        public static event Func<EntityCollectable, bool, bool> OnCollect;
        public static event Func<EntityCollectable, IEnumerator> OnCollectAnimation;
        public static event Action<EntityCollectable> OnCollected;
        protected ComponentAnimatorData anims;

        public byte LivesMax { get; protected set; }
        public ItemData ItemRequired { get; protected set; }

        public byte Lives { get; protected set; }

        private FilterValuesLocalData GetFilter()
        {
            var filter = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(EntityData);
            // Without FilterValues, Init returns early, leaving LivesMax and Lives at 0 and anims
            // unset.
            if (!filter)
            {
                Debug.LogError("FilterValues not found!");
                return null;
            }
            return filter;
        }

        protected override void Init()
        {
            base.Init();

            var filter = GetFilter();
            if (!filter) return;

            LivesMax = filter.GetValue("Lives", (byte)1);
            ItemRequired = filter.GetValue<ItemData>("Required", null);

            Lives = LivesMax;

            anims = GetData<ComponentAnimatorData>();
        }

        private Coroutine CurrentAnimation;

        public virtual bool CanCollect()
        {
            // A running collect animation blocks collection. A required item needs at least one in
            // stock.
            if (CurrentAnimation != null)
                return false;
            if (ItemRequired == null)
                return true;
            return Player.Items.ItemCount(ItemRequired.id) > 0;
        }

        public virtual bool Collect(bool _forced = false)
        {
            if (CurrentAnimation != null)
                return false;
            // A forced collection neither checks nor removes the required item.
            var required = !_forced && ItemRequired != null;
            if (required && !Player.Items.CanRemoveItem(ItemRequired.id, 1))
                return false;

            Player.Items.EffectDelayBegin();
            if (!OnCollect.Execute(this, _forced))
            {
                // Ending the delay on cancel closes the batch opened above, and the effect stack
                // is not used.
                Player.Items.EffectDelayEnd();
                return false;
            }
            var stack = Player.Items.EffectDelayEnd();

            if (required)
                Player.Items.RemoveItem(ItemRequired.id, 1, null, Plugins.StatisticTag.BUILDING);

            CollectLivesChange();

            OnCollected.Execute(this);

            if (Lives <= 0) IsTemporary = true;

            // If an animation coroutine is returned, the held effects are executed only after it
            // finishes. The call still returns true at once.
            if (OnCollectAnimation != null)
            {
                var anim = OnCollectAnimation(this);
                if (anim != null)
                {
                    Player.StartCoroutine(CompleteCollection(anim, addItems));
                    void addItems()
                    {
                        DoCollect(stack);
                    }
                    return true;
                }
            }

            return DoCollect(stack);
        }

        private bool DoCollect(PlayerItems.EffectStack _stack)
        {
            // Each held effect is tied to this object's view before being executed.
            foreach (var onItemUpdateStack in _stack.Stack)
                onItemUpdateStack.Object = ViewGameObject;
            Player.Items.EffectDelayExecute(_stack);

            if (Lives <= 0 && ViewGameObject != null)
            {
                // The entity is destroyed but its view kept (false, false). The view then scales
                // out and is destroyed after the tween's 0.8 seconds.
                Destroy(false, false);
                TweenScaleMulti.Begin(ViewGameObject, 0.8f, ViewObjectTransform.localScale,
                    Vector3.one, Vector3.one*1.1f, Vector3.zero);
                UnityEngine.Object.Destroy(ViewGameObject, 0.8f);
            }

            return true;
        }

        private IEnumerator CompleteCollection(IEnumerator _anim, Action _onComplete)
        {
            // CurrentAnimation stays set while the animation runs. CanCollect and Collect refuse
            // during that time.
            CurrentAnimation = Player.StartCoroutine(_anim);
            yield return CurrentAnimation;
            CurrentAnimation = null;
            _onComplete();
        }

        protected virtual void CollectLivesChange()
        {
            // Lives never go below zero.
            if (Lives > 0)
                Lives--;
        }

        public override JsonObject Serialize()
        {
            var node = base.Serialize();
            node.Add("lv", Lives);
            return node;
        }

        public override void Deserialize(JsonObject _data)
        {
            base.Deserialize(_data);
            // A save without "lv" restores full lives.
            Lives = JSONHelper.Get(_data, "lv", LivesMax);
        }
    }
}
