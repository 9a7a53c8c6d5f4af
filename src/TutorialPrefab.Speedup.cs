/*
 * Tutorial step that guides the player through speeding up a target's job. OnBegin picks the job,
 * chooses a starting stage and hooks the job's finish event, a builder's destroy event and the
 * static show and hide callbacks of the speed-up button. Each hook sets the stage and calls
 * UpdateStage, which redraws the arrow, camera permission and hint text for that stage. OnEnd
 * removes the hooks and sets the button callbacks back to null.
 */
using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using Object = UnityEngine.Object;

public class TutorialPrefabSpeedup:TutorialPrefab
{
    public const    string Name = "Entities/SpeedUp";

    public StringLocale TextNoJobs;
    [Header("Misc")]
    public bool UnblockOpenPart = false;
    public bool InstantComplete = false;
    public bool FreeSpeedup = false;
    public bool OpenTents = true;
    [HideInInspector]
    public GameObject SpeakerObject;
    public StringLocale TextTap;
    public StringLocale TextSpeedup;
    /// <summary>
    /// Select points at the entity, DoSpeedup at the speed-up button, and OpenUp at an idle
    /// builder.
    /// </summary>
    enum StageType
    {
        Select = 0, DoSpeedup = 1,OpenUp = 2
    }

    private StageType stage = StageType.Select;
    ComponentJobQueueData job;
    protected override void OnBegin()
    {
        job = null;
        // Targets are scanned from last to first, and the scan stops at the first job that is
        // running. Targets without the component keep the previous match through the
        // null-coalescing operator. With targets A (idle job) and B (no job component), i=1 leaves
        // job null and i=0 sets job to A; the loop then ends with the idle A.
        for (var i = Owner.Targets.Count - 1; i >= 0; i--)
        {
            job = Owner.Targets[i].GetData<ComponentJobQueueData>() ?? job;
            if (job != null && job.GotJob())
            {
                break;
            }
        }
        if (job == null)
        {
            Debug.LogError("No targets or targets does not have Job component");
            Complete();
            return;
        }

        // FreeSpeedup applies a partial speed-up before any hint is shown.
        if (FreeSpeedup)
        {
            TutorialActionPartialSpeedup.DoSpeedup(job);
        }

        // If the button already targets this job, the step skips straight to DoSpeedup; otherwise
        // a running job starts at Select and an idle one at OpenUp.
        if (!UISpeedUpButton.GotTarget(job))
        {
            stage = job.GotJob() ? StageType.Select : StageType.OpenUp;
        }
        else
        {
            stage = StageType.DoSpeedup;
        }
        
        job.OnProduceFinish += OnFinish;
        // Only builders get the destroy hook; OnEnd removes it unconditionally, and removing a
        // handler that was never added leaves a C# event unchanged.
        if (job.Entity is EntityBuilder)
        {
            job.Entity.OnThisEntityDestroy += OnComplete;
        }

        // These callbacks are static, so they replace any earlier ones until OnEnd clears them.
        UISpeedUpButton.OnShow = () =>
        {
            if (UISpeedUpButton.GotTarget(job))
            {
                stage = StageType.DoSpeedup;
                UpdateStage();
            }
        };
        UISpeedUpButton.OnHide = () =>
        {
            stage = job.GotJob() ? StageType.Select : StageType.OpenUp;
            UpdateStage();
        };
        

        AddPause();
        UpdateStage();
        if (InstantComplete)
        {
            job.DoCurrentJob();
        }
        
        
    }

    /// <summary>
    /// Any price passed in is forced to zero.
    /// </summary>
    void TimePriceCalculate(ref int _price)
    {
        _price = 0;
    }

    void UpdateStage()
    {
        // Hooks can still fire after completion, so a completed step does nothing here.
        if (IsComplete)
        {
            return;
        }

        if (job == null)
        {
            Complete();
            return;
        }

        BubbleDialog.Hide(Root);
        UITutorialInterface.Hide();
        switch (stage)
        {
            case StageType.Select:
                // With UnblockOpenPart the camera is allowed without further arguments; otherwise
                // the job's entity is passed in.
                if (UnblockOpenPart)
                {
                    GameCamera.Allow(this);
                }
                else
                {
                    GameCamera.Allow(this,GameCamera.Restrictions.None,job.Entity);
                }
                
                FloatingGUI.ArrowShow(Root,job.Entity.ViewObjectTransform,Vector3.up);
                if (TextTap.IsAssigned())
                {
                    // A speech bubble on the speaker is preferred; the top-left panel is the
                    // fallback.
                    var speaker =
                        BubbleDialog.GetTarget(Owner.Targets.First(),SpeakerObject);
                    if (speaker != null)
                    {
                        BubbleDialog.Show(speaker,Root,TextTap,false,false,null);
                    }
                    else
                    {
                        UITutorialInterface.Show(TextTap,null,UITutorialInterface.TutorialPosition.TopLeft,
                            false,SpeakerObject);
                    }
                }
                GameCamera.instance.Show(job.Entity.ViewObjectWorldPosition);
                GameCamera.instance.Zoom(GameCamera.ZoomLevel.Common);
                break;
            case StageType.DoSpeedup:
                // The list is cleared first so that the speed-up button is the only UI element
                // passed to the camera permission.
                UITargets.Clear();
                UITargets.Add(UISpeedUpButton.Current.gameObject);
                GameCamera.Allow(this,GameCamera.Restrictions.None,null,UITargets);
                FloatingGUI.ArrowShow(Root,UISpeedUpButton.Current.transform,Vector3.up);
                if (TextSpeedup.IsAssigned())
                {
                    UITutorialInterface.Show(TextSpeedup,null, UITutorialInterface.TutorialPosition.TopRight,
                        false,
                        (Object)BubbleDialog.GetTarget(Owner.Targets.First(),SpeakerObject)??SpeakerObject);
                }
                break;
            case StageType.OpenUp:
                GameCamera.Allow(this,GameCamera.Restrictions.None,job.Entity);
                // Only a builder with OpenTents set gets the OpenUp hints.
                if (job.Entity is EntityBuilder &&OpenTents)
                {
                    if (TextNoJobs.IsAssigned())
                    {
                        UITutorialInterface.Show(TextNoJobs,null,UITutorialInterface.TutorialPosition.TopLeft,
                            false,SpeakerObject);
                    }
                    GUIManager.Instance.CloseAllWindows(false);
                    FloatingGUI.ArrowShow(Root,job.Entity.ViewObjectTransform,Vector3.up);
                    GameCamera.instance.Show(job.Entity.ViewObjectWorldPosition);
                    GameCamera.instance.Zoom(GameCamera.ZoomLevel.Common);
                }
                else
                {
                    // Any other entity ends the step once its job is idle or finished.
                    Complete();
                }
                break;
        }
    }
    

    protected override void OnEnd()
    {
        UITutorialInterface.Hide();
        BubbleDialog.Hide(Root);
        UISpeedUpButton.OnShow = null;
        UISpeedUpButton.OnHide = null;
        FloatingGUI.Hide(Root);
        if (job != null)
        {
            job.OnProduceFinish -= OnFinish;
            job.Entity.OnThisEntityDestroy -= OnComplete;
        }
        GameCamera.Disallow(this);
    }

    /// <summary>
    /// A finished job moves the step to OpenUp, which shows the builder hints or completes the
    /// step.
    /// </summary>
    void OnFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        stage = StageType.OpenUp;
        UpdateStage();
    }

    void OnComplete(bool _b)
    {
        // Only a false flag completes the step.
        if (!_b)
        {
            Complete();
        }
    }

    
}
