/*
 * Appearance for a Spine skeleton that sets the SkeletonAnimation's animation name instead of
 * using an Animator: walk when moving, a random idle when stopping.
 */
using UnityEngine;

public class UnitAppearance2DSpine : UnitAppearance 
{
    [HideInInspector]
    public SkeletonAnimation skeleton;

    /// <summary>
    /// Replaces base Awake entirely, so no Animator lookup or hash registration happens; only the
    /// transform, scaling node and camera right that facing needs are set.
    /// </summary>
    protected override void Awake()
    {
        skeleton = GetComponent<SkeletonAnimation>();
        if (!skeleton)
            skeleton = GetComponentInChildren<SkeletonAnimation>(true);

        Transform = transform;

        if (ScalingNode == null)
            ScalingNode = Transform;

        right = Camera.main.transform.right;

    }
    /// <summary>
    /// turnToPlayer is ignored, and the name goes straight to the skeleton.
    /// </summary>
    public override void PlayCustomAnimation(string animationName, bool turnToPlayer = true)
    {
        if (!skeleton)
            return;

        skeleton.AnimationName = animationName;
    }

    /// <summary>
    /// Left empty, so integer-based triggers have no effect on this appearance.
    /// </summary>
    public override void TriggerState(int activeStateID)
    {
    }

    public override void OnMove(Vector3 position, float speed = 1)
    {
        CheckAnimDirection(position);
        skeleton.AnimationName = "walk";
    }

    public override void OnStop()
    {
        // Random idle, when there is one.
        if (idleAnimationStates.Count > 0)
            skeleton.AnimationName = idleAnimationStates[Random.Range(0, idleAnimationStates.Count)];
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
