using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// A crafter whose work the town follows: tells the bubbles and quests when it starts, has a drop ready,
    /// has a drop collected and stands idle.
    /// </summary>
    public class EntityProducer : EntityCrafter
    {
        public static event Action<EntityProducer> OnReady;
        public static event Action<EntityProducer> OnIdle;
        public static event Action<EntityProducer> OnCollect;
        public static event Action<EntityProducer> OnStart;

        /// <summary>
        /// Drop multipliers per item given to this producer (null when it has none).
        /// </summary>
        public Dictionary<ItemData, float> BonusKoef;

        public ComponentJobQueueData jobs => GetData<ComponentJobQueueData>();

        protected override void Init()
        {
            base.Init();

            var queue = jobs;
            if (queue == null) return;
            queue.OnProduceBegin += (_data, _job) => OnStart?.Invoke(this);
            queue.OnDropUpdate += (_data) =>
            {
                if (_data.GotDrop()) OnReady?.Invoke(this);
            };
            queue.OnDropClaimed += (_data, _drop) => OnCollect?.Invoke(this);
            queue.OnProduceFinish += (_data, _job) => CheckIdle();
            queue.OnDropsClaimed += (_data) => CheckIdle();
        }

        /// <summary>
        /// A drop that waits when the view comes (loaded with the save) shows its bubble, as one that comes during play.
        /// </summary>
        protected override void OnViewEnable()
        {
            base.OnViewEnable();
            if (IsReady()) OnReady?.Invoke(this);
        }

        void CheckIdle()
        {
            if (IsIdle()) OnIdle?.Invoke(this);
        }

        /// <summary>
        /// A tap on the producer itself claims all its drops, with its bonus and the festival's multiplier; a tap
        /// that met a ready drop is taken by the claim, also when the full storage asked for its extension instead.
        /// </summary>
        protected override bool OnClick(ComponentJobQueueData _data, bool _isSelf)
        {
            if (!_isSelf || !_data.GotDrop()) return false;
            _data.ClaimDropAll(true, GetBonusKoef());
            return true;
        }

        public bool IsIdle()
        {
            var queue = jobs;
            return queue != null && !queue.GotJob() && !queue.GotDrop();
        }

        public bool IsReady()
        {
            var queue = jobs;
            return queue != null && queue.GotDrop();
        }

        public EntityDrop[] GetDrop()
        {
            var queue = jobs;
            return queue != null ? queue.GetDrop() : new EntityDrop[0];
        }

        public Dictionary<ItemData, float> GetBonusKoef()
        {
            return BonusKoef;
        }
    }
}
