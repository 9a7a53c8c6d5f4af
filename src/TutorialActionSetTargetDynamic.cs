/*
 * Collects the objects registered as DynamicTarget under TargetName. Those carrying an EntityView
 * become entity targets and the rest become UI targets, and an arrow can be pointed at the first
 * match. The step listens to DynamicTarget enable and disable events so it can recheck as objects
 * appear or vanish. With AutoUpdate these listeners outlive the step and are removed in TrueEnd
 * when the root stops.
 */
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using ZentaVel;
using UnityEngine;

public class TutorialActionSetTargetDynamic : TutorialAction
{
    public const string Name = "Targets/SetTargetDynamic";

    public StringHashed TargetName = "testTarget";
    public bool WaitToAppear = true;
    public bool ApplyArrow;

    [ConditionVisible("ApplyArrow", "true")]
    public float ArrowRotation;

    [ConditionVisible("ApplyArrow", "true")]
    public Vector3 Side = Vector3.zero;

    public bool AutoUpdate;

    private List<DynamicTarget> found;

    protected override void Begin()
    {
        // Drops a TrueEnd hook left by an earlier run so it is not attached twice.
        Root.OnStopEvent -= TrueEnd;

        Owner.Targets.Clear();
        Owner.UITargets.Clear();
        GameCamera.UpdateRestrictions();

        DynamicTarget.OnEnabled += CheckTargets;
        DynamicTarget.OnDisabled += ReCheckTargets;
        // Completes at once when no name is set, a match already exists, or waiting is off.
        // Otherwise a later enable event finishes the step.
        if (TargetName.Value == string.Empty || CheckTargets() || !WaitToAppear)
            Complete();
    }

    protected override void End()
    {
        if (AutoUpdate)
        {
            Root.OnStopEvent += TrueEnd;
            return;
        }

        DynamicTarget.OnEnabled -= CheckTargets;
        DynamicTarget.OnDisabled -= ReCheckTargets;
    }

    private void TrueEnd(ITutorialStageController _tutorialStageController)
    {
        _tutorialStageController.OnStopEvent -= TrueEnd;
        DynamicTarget.OnEnabled -= CheckTargets;
        DynamicTarget.OnDisabled -= ReCheckTargets;
        FloatingGUI.Hide(_tutorialStageController);
    }

    private void CheckTargets(DynamicTarget _dynamicTarget)
    {
        CheckTargets();
    }

    private void ReCheckTargets(DynamicTarget _dynamicTarget)
    {
        if (found != null && found.Contains(_dynamicTarget))
            CheckTargets();
    }

    private bool CheckTargets()
    {
        found = DynamicTarget.Find(TargetName);
        // The arrow is hidden on every check. When nothing matches it stays hidden, but the
        // previous target lists are kept.
        FloatingGUI.Hide(Root);
        if (found.Count > 0)
        {
            if (ApplyArrow)
            {
                DynamicTarget target = found.First();
                FloatingGUI.ArrowShow(Root, target.transform, Side, ArrowRotation);
            }

            Owner.Targets.Clear();
            Owner.UITargets.Clear();

            foreach (DynamicTarget dynamicTarget in found)
            {
                EntityView entityView = dynamicTarget.GetComponent<EntityView>();
                if (entityView != null)
                {
                    Owner.Targets.Add(entityView.Entity);
                }
                else
                {
                    Owner.UITargets.Add(dynamicTarget.gameObject);
                }
            }
            GameCamera.UpdateRestrictions();
            Complete();
            return true;
        }

        return false;
    }
}
