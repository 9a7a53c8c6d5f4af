/*
 * Sprite appearance with four animations and three directions. Animator state names are built by
 * joining the two enum names, e.g. walk and _side give "walk_side". Facing chooses a direction
 * band from the target's angle and mirrors the sprite through a private flag that negates the
 * transform's X scale, separate from the base Reverted property.
 */
using UnityEngine;

public class UnitAppearance2D : UnitAppearance
{

    public enum anim { _default, walk, hit, stay }
    public enum direct { _up = 0, _side = 1, _down = 2 }
    protected anim curAnimation;
    direct curDirection = direct._down;

    protected override void Awake()
    {
        base.Awake();
        ChangeAnim(anim.stay);
        if (_reverted)
            transform.localScale = new Vector3(-1, 1, 1);
    }

    bool _reverted = false;
    protected virtual bool reverted
    {
        set
        {
            if (_reverted == value)
                return;

            // This toggles the current X sign rather than setting it; the early return keeps
            // repeated equal values from flipping the sprite back.
            Vector3 scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
            _reverted = value;
        }
    }

    protected override void CheckAnimDirection(Vector3 targPosition)
    {        
        #region 3D

        // Atan2 gives radians in -π..π. A non-negative angle mirrors the sprite, and its absolute
        // value picks the band: below 1.25 is up, below 2 is side, otherwise down; e.g. -1.5 is
        // not mirrored and faces side.
        Vector3 dir = Quaternion.Euler(new Vector3(0, 226, 0)) * (targPosition - transform.position);
        
        float dirAngle = Mathf.Atan2(dir.z, dir.x);
        reverted = (dirAngle >= 0);
        dirAngle = Mathf.Abs(dirAngle);
        if (dirAngle < 1.25)
        {
            ChangeAnimDirection(direct._up);
        }
        else if (dirAngle < 2f)
        {
            ChangeAnimDirection(direct._side);
        }
        else
        {
            ChangeAnimDirection(direct._down);
        }
        #endregion
    }

    public void ChangeAnim(anim animId)
    {

        // Repeating the current animation is skipped, except hit, which restarts on each call.
        // Animations other than hit start at a random normalized offset.
        if (animId == curAnimation && animId != anim.hit)
            return;

        curAnimation = animId;
        PlayAnim(curAnimation.ToString() + curDirection, 1f, curAnimation != anim.hit);
    }

    public virtual void ChangeAnimDirection(direct dirId)
    {       
        if (dirId == curDirection)
            return;

        curDirection = dirId;
        PlayAnim(curAnimation.ToString() + curDirection, 1f, curAnimation != anim.hit);
    }

    protected void PlayAnim(string animName, float speed, bool random)
    {
        // Lerps halfway between 1 and the requested speed; both callers pass 1, so the speed stays
        // 1. The CrossFade uses zero duration on layer 0.
        animator.speed = Mathf.Lerp(1, speed, .5f);
        animator.CrossFade(animName, 0, 0, random ? UnityEngine.Random.value : 0);
    }

    public override void OnMove(Vector3 position, float speed = 1)
    {
        CheckAnimDirection(position);
        ChangeAnim(anim.walk);
    }

    public override void OnStop()
    {
        ChangeAnim(anim.stay);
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
        ChangeAnimDirection(direct._down);
    }
    public override void Flash()
    {
    }
}
