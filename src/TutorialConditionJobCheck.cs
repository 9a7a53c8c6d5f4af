/*
 * Completes a tutorial stage when the job queues of the owner's targets match the wanted job and
 * drop states. Begin collects the queues, subscribes to produce events when the job state matters
 * and to drop updates when the drop state matters, and then checks once. Every event reruns the
 * same check, and End removes all three handlers.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialConditionJobCheck : TutorialCondition
{
    public const string Name = "Conditions/JobCheck";
    private List<ComponentJobQueueData> targetedJobs;
    public CheckType GotJob = CheckType.Yes;
    public CheckType GotDrop = CheckType.Any;
    public bool OneIsEnough = true;
    

    /// <summary>
    /// Any skips that check; Yes and No require the state to be true or false.
    /// </summary>
    public enum CheckType : byte
    {
        No = 0,
        Yes = 1,
        Any = 2
    }

    protected override void Begin()
    {
        targetedJobs = new List<ComponentJobQueueData>(Owner.Targets.Count);
        foreach (EntityBase entityBase in Owner.Targets) {
            ComponentJobQueueData jobQueue = entityBase.GetData<ComponentJobQueueData>();
            if (jobQueue != null)
                targetedJobs.Add(jobQueue);
        }

        foreach (ComponentJobQueueData jobQueue in targetedJobs) {
            if (GotJob != CheckType.Any) {
                jobQueue.OnProduceBegin += CheckConditions;
                jobQueue.OnProduceFinish += CheckConditions;
            }

            if (GotDrop != CheckType.Any) 
                jobQueue.OnDropUpdate += CheckConditions;
        }
        
        CheckConditions();
    }

    private void CheckConditions() {
        int gotAny = 0;
        foreach (ComponentJobQueueData jobQueue in targetedJobs) {
            // A queue counts only if it matches every check not set to Any. For example, GotJob
            // Yes with GotDrop No counts a queue that has a job and no drop.
            if (GotJob != CheckType.Any && jobQueue.GotJob() != ToBool(GotJob))
                continue;
            if (GotDrop != CheckType.Any && jobQueue.GotDrop() != ToBool(GotDrop))
                continue;
            
            gotAny++;
        }

        // With no queues among the targets gotAny is 0, so requiring all completes at once while
        // requiring one does not.
        if (OneIsEnough) {
            if (gotAny > 0)
                Complete();
        } else {
            if (gotAny == targetedJobs.Count)
                Complete();
        }
    }

    private bool ToBool(CheckType _check) {
        return _check == CheckType.Yes;
    }

    protected override void End() {
        if (targetedJobs != null) {
            foreach (ComponentJobQueueData jobQueue in targetedJobs) {
                jobQueue.OnProduceBegin -= CheckConditions;
                jobQueue.OnProduceFinish -= CheckConditions;
                jobQueue.OnDropUpdate -= CheckConditions;
            }

            targetedJobs = null;
        }
    }
    
    /// <summary>
    /// Adapter that lets the produce events share the parameterless check.
    /// </summary>
    private void CheckConditions(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob) { CheckConditions(); }

    /// <summary>
    /// Adapter that lets the drop update share the parameterless check.
    /// </summary>
    private void CheckConditions(ComponentJobQueueData _componentJobQueueData) { CheckConditions(); }
}
