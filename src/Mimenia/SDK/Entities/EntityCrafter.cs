/*
 * A production building driven by its job queue. The first tap claims a finished drop, and a tap
 * that claims nothing opens UIProduceInterface. The animator switches to "start" when a job
 * begins. It switches to "end" only after a job finishes with no jobs left.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentJobQueue), typeof(ComponentAnimator))]
    public class EntityCrafter : EntityBase
    {
        protected override void Init()
        {
            base.Init();

            var queue = GetData<ComponentJobQueueData>();
            if (queue != null)
            {
                var map = GetData<ComponentMapObjectData>();
                if (map != null)
                {
                    // The result tells whether the tap was handled by claiming a drop.
                    map.OnSelectFirst += (_b) => OnClick(queue, _b);
                    // A tap that claims nothing opens the producer's window.
                    map.OnSelectSecond += (_b) => { if (_b) WindowBase.Open<UIProduceInterface>(this); };
                }

                var anim = GetData<ComponentAnimatorData>();
                if (anim != null)
                {
                    queue.OnProduceBegin += (_data, _job) => { anim.SwitchToState("start"); };
                    queue.OnProduceFinish += (_data, _job) =>
                    {
                        // Back-to-back jobs keep the "start" state; "end" plays only when the
                        // queue is empty.
                        if (!_data.GotJob())
                            anim.SwitchToState("end");
                    };
                }
            }
        }

        protected virtual bool OnClick(ComponentJobQueueData _data, bool _isSelf)
        {
            // Only a tap on this object's own selection claims a drop; ClaimDrop decides whether
            // anything was claimed.
            return _isSelf && _data.ClaimDrop(false);
        }
    }
}
