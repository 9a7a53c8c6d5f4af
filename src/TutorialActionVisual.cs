/*
 * Holds two entity-view actions. One waits for the first animator found on the targets to finish
 * its current state, and the other creates or destroys the targets' view objects.
 */
using Mimenia.SDK.Tutorial;
using System.Collections;
using UnityEngine;

public class TutorialActionWaitForAnim : TutorialAction
{
    public const string Name = "Visual/WaitForAnim";

    public float Offset = 0.0f;

    protected override void Begin()
    {
        foreach (var entityTarget in this.Owner.Targets)
        {
            var anim = entityTarget.GetViewComponentInChildren<Animator>();
            if (anim != null)
            {
                // Only the first animator found is awaited, and entity targets are searched before
                // UI targets.
                this.StartCoroutine(WaitForAnim(anim));
                return;
            }
        }

        foreach (var uiTarget in this.Owner.UITargets)
        {
            var anim = uiTarget.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                this.StartCoroutine(WaitForAnim(anim));
                return;
            }
        }

        this.Complete();
    }

    private IEnumerator WaitForAnim(Animator _anim)
    {
        // Reads the animator state only after one frame has passed.
        yield return null;
        var state = _anim.GetCurrentAnimatorStateInfo(0);
        // The wait is the state's length times its unplayed fraction, plus Offset; for example, a
        // 2 s state at normalizedTime 0.25 with Offset 0.5 waits 2 × 0.75 + 0.5 = 2 s.
        yield return new WaitForSeconds(state.length * (1 - state.normalizedTime) + this.Offset);
        this.Complete();
    }
}

public class TutorialActonVisibility : TutorialAction
{
    public const string Name = "Entities/SetVisible";

    public bool IsVisible;

    protected override void Begin()
    {
        foreach (var entityTarget in this.Owner.Targets)
        {
            if (this.IsVisible)
                entityTarget.ViewObjectCreate();
            else
                entityTarget.ViewObjectDestroy();
        }
        this.Complete();
    }
}
