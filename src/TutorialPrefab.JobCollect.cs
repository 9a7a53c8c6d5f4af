/*
 * Tutorial step that waits for the player to collect a job's drops. Subscribe stores the callback
 * from the base class and hooks the static drops-claimed event, which forwards every claim to it.
 * CheckComplete treats a job as done once it no longer holds a drop.
 */
using System;
using Mimenia.SDK.Entities;
using UnityEngine;
using Object = UnityEngine.Object;

public class TutorialPrefabJobCollect: TutorialPrefabJobAction
{
    public const string Name = "Entities/JobCollectDrop";

    Action checkEvent;

    protected override void Subscribe(Action _callThis)
    {
        // Item is cleared on every subscribe, so this step never carries an item.
        Item = null;
        checkEvent = _callThis;
        // The event is static, so Unsubscribe must remove this handler again.
        ComponentJobQueueData.OnGlobalDropsClaimed += Callback;
    }
    protected override void Unsubscribe()
    {
        ComponentJobQueueData.OnGlobalDropsClaimed -= Callback;
    }

    
    
    /// <summary>
    /// Which job raised the claim is ignored here; CheckComplete decides per job.
    /// </summary>
    void Callback(ComponentJobQueueData _componentJobQueueData)
    {
        checkEvent();
    }
    protected override bool CheckComplete(ComponentJobQueueData _job)
    {
        return !_job.GotDrop();
    }
    

    protected override void ShowTapArrow()
    {
        AddStage<TutorialActionExecute>().Action=()=>
        {
            FloatingGUI.Hide(Root);

            var first = Owner.Targets.First<EntityBase>();
            if (first == null)
            {
                return;
            }
            // When the bubble node holds any child, the arrow points at the bubble rather than at
            // the entity.
            if (first.BubbleNode.childCount>0)
            {
                FloatingGUI.ArrowShow(Root,first.BubbleNode,Vector2.up);
            }
            else
            {
                FloatingGUI.ArrowShow(Root,first,Vector2.up);
            }
        };
    }
}
