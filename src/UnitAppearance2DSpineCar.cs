/*
 * Drives a Spine skeleton for a unit that only has moving and standing animations in two facings.
 * Awake finds the skeleton if unset and caches the camera's right and up axes. CheckAnimDirection
 * projects the move direction onto those axes to set isDown and Reverted. OnMove and OnStop then
 * pick the move or idle animation for that facing, and the other unit reactions do nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof (Billboard))]
public class UnitAppearance2DSpineCar : UnitAppearance
{
    /// <summary>
    /// Reset runs in the editor when the component is added or reset, filling skeleton from
    /// children.
    /// </summary>
    private void Reset()
    {
        skeleton = GetComponentInChildren <SkeletonAnimation>(true);
    }

    protected override void Awake()
    {
        if (skeleton == null)
        {
            skeleton = GetComponentInChildren <SkeletonAnimation>(true);
        }


        Transform = transform;
        if (ScalingNode == null)
            ScalingNode = Transform;

        // The axes are read once, so later camera turns are not followed; Camera.main must exist.
        right = Camera.main.transform.right;
        up = Camera.main.transform.up;
    }

    public override void TriggerState(int activeStateID)
    {
    }

    protected override void CheckAnimDirection(Vector3 targetPosition)
    {
        var diff = targetPosition - Transform.position;
        float alongRight = Vector3.Dot(right, diff);
        float alongUp = Vector3.Dot(up, diff);
        // A target within 0.001 on both axes keeps the last facing.
        if (Mathf.Abs(alongRight) >= 0.001f || Mathf.Abs(alongUp) >= 0.001f)
        {
            isDown = alongUp < 0;
            // Moving right and down (alongRight 2, alongUp -1) gives isDown true and Reverted
            // true; right and up gives isDown false and Reverted false.
            Reverted = (alongRight > 0) ^ !isDown;
        }
    }


    private Vector3 up;

    public string AnimFwdMove = "edet_levo";
    public string AnimBackMove = "edet_pravo";
    public string AnimFwdIdle = "stoit_levo";
    public string AnimBackIdle = "stoit_pravo";
    public SkeletonAnimation skeleton;
    private bool isDown = true;

    public override void OnMove(Vector3 position, float speed = 1)
    {
        CheckAnimDirection(position);
        skeleton.AnimationName = isDown ? AnimFwdMove : AnimBackMove;
    }


    public override void OnStop()
    {
        skeleton.AnimationName = isDown ? AnimFwdIdle : AnimBackIdle;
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
