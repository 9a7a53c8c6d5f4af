/*
 * Appearance that requires a Billboard and drives Mecanim triggers. Each state change first resets
 * every known trigger (idMove and each custom state), then sets the requested one, so no earlier
 * trigger stays pending.
 */
using UnityEngine;

[RequireComponent(typeof(Billboard))]
public class UnitAppearance2DPuppetMecanim : UnitAppearance
{
    public override void TriggerState(int activeStateID)
    {
        if (animator == null || !animator.isInitialized)
            return;

        foreach (int state in AllAnimationStates())
            animator.ResetTrigger(state);

        animator.SetTrigger(activeStateID);
    }

    public override void OnMove(Vector3 position, float speed = 1)
    {
        CheckAnimDirection(position);
        TriggerState(Hash.idMove);
    }

    public override void OnStop()
    {
        // Random idle, when there is one; each name must be in customStateToHash or the lookup throws.
        if (idleAnimationStates.Count > 0)
            TriggerState(customStateToHash[idleAnimationStates[Random.Range(0, idleAnimationStates.Count)]]);
    }
    public override void OnDeath()
    {
    }
    public override void OnAttack(Vector3 position)
    {
    }
    public override void OnPause()
    {
    }
    public override void TurnToPlayer()
    {
    }
    public override void Flash()
    {
    }
}
