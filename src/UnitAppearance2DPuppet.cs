/*
 * Appearance that requires a Billboard and plays animator states directly instead of setting
 * bools. Moving plays idMove, stopping plays a random idle from the list, and pausing plays the
 * optional tap animation by name.
 */
using UnityEngine;

[RequireComponent(typeof(Billboard))]
public class UnitAppearance2DPuppet : UnitAppearance
{
    public string OnTapAnimation;

    public override void TriggerState(int activeStateID)
    {
        if (animator == null || !animator.isInitialized)
            return;

        // Returns early when the animator is not initialized, and skips states that layer 0 lacks,
        // so a missing state is ignored.
        if (animator.HasState(0, activeStateID))
            animator.Play(activeStateID, 0);
    }

    public override void TriggerState(string _stateName)
    {
        if (animator == null)
            return;

        animator.Play(_stateName);
    }

    public override void OnMove(Vector3 position, float speed = 1)
    {
        CheckAnimDirection(position);
        TriggerState(Hash.idMove);
    }

    /// <summary>
    /// Faces by the travel direction from startPosition, through the base two-point check, rather
    /// than from the unit's own position.
    /// </summary>
    public void OnMove(Vector3 targetPosition, Vector3 startPosition, float speed = 1)
    {
        CheckAnimDirection(targetPosition, startPosition);
        TriggerState(Hash.idMove);
    }
    
    public override void OnStop()
    {
        if (idleAnimationStates.Count > 0)
        {
            var stateName = idleAnimationStates[Random.Range(0, idleAnimationStates.Count)];
            // The idle name must be in customStateToHash, which Awake fills only when an animator
            // exists; otherwise the lookup throws.
            TriggerState(customStateToHash[stateName]);
        }
    }
    public override void OnDeath()
    {
    }

    public override void OnAttack(Vector3 position)
    {
    }

    public override void OnPause()
    {
        if(string.IsNullOrEmpty(OnTapAnimation))
            return;

        animator.Play(OnTapAnimation);
    }

    public override void TurnToPlayer()
    {
    }
    public override void Flash()
    {
    }
}
