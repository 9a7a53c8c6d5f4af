/*
 * Vehicle appearance with four named animator states: moving or idling, each facing forward
 * (down-screen) or back. Facing compares the target offset with the camera's right and up axes
 * captured in Awake, records the vertical side in isDown for the next Play, and mirrors through
 * Reverted.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UnitAppearance2DMechCar : UnitAppearance
{
    #region AnimList
    public string AnimFwdMove = "edet_levo";
    public string AnimBackMove = "edet_pravo";
    public string AnimFwdIdle = "stoit_levo";
    public string AnimBackIdle = "stoit_pravo";
    #endregion
    private bool isDown = true;
    private Vector3 up;
    protected override void Awake()
    {
        base.Awake();
        up = Camera.main.transform.up;
    }

    #region Animation stuff
    protected override void CheckAnimDirection(Vector3 targetPosition)
    {
        var dir = targetPosition - Transform.position;
        var horAng = Vector3.Dot(right, dir);
        var verAng = Vector3.Dot(up, dir);

        if (Mathf.Abs(horAng) >= 0.001f || Mathf.Abs(verAng) >= 0.001f)
        {
            isDown = verAng < 0;
            // ^ binds looser than >, so this is (horAng > 0) XOR facing back: a target to the
            // right and below gives true ^ false, so it mirrors; right and above does not mirror.
            Reverted = horAng > 0 ^ !isDown;
        }
    }

    public override void TriggerState(string _stateName)
    {
        animator.speed = 1;
        animator.Play(_stateName);
    }
    #endregion

    public override void OnMove(UnityEngine.Vector3 position, float speed = 1)
    {
        Vector3 dif = position - Transform.position;

        // Playback slows for short steps: 60 × distance ÷ speed, capped at 1, with 3 as the
        // divisor when speed is not positive; e.g. 0.01 units at speed 1 gives 0.6.
        animator.speed = Mathf.Min(1, 60 * dif.magnitude / (speed > 0 ? speed : 3));

        CheckAnimDirection(position);
        animator.Play(isDown ? AnimFwdMove : AnimBackMove);
    }
    public override void OnStop()
    {
        if (animator == null)
            return;

        animator.speed = 1;
        animator.Play(isDown ? AnimFwdIdle : AnimBackIdle);
    }
    public override void OnDeath()
    {
    }
    public override void OnAttack(UnityEngine.Vector3 position)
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
