/*
 * Animates a 3D unit through the base class's animator. It eases a speed value with a tweener,
 * turns the unit toward targets in a coroutine, triggers move, idle, attack, death and pause
 * states, and flashes the renderer's colour. Awake adds two tweeners to the object, one for speed
 * and one for the flash. The move, stop, death, pause and attack reactions do nothing without an
 * animator.
 */
using System.Collections;
using UnityEngine;

public class UnitAppearance3D : UnitAppearance
{
    [SerializeField] private Renderer shape;
    private FloatLinearTweener speedTweener;

    private const float angularSpeed = 4;

    private FloatLinearTweener flashTweener;
    private readonly Color flashColor = Color.white;
    private readonly Color tintColor = Color.black;

    protected override void Awake()
    {
        base.Awake();
        SetToFlash();
        SetSpeedControl();
    }

    private void SetSpeedControl()
    {
        speedTweener = gameObject.AddComponent <FloatLinearTweener>();
        speedTweener.Set(0, 0, 1,
            1.5f, 1, (value =>
            {
                // Each tween step writes the tweened value into speed.
                speed = value;
            }));
        // Starts the tweener at the unit's current speed.
        speedTweener.value = speed;
    }

    public override void OnMove(Vector3 position, float targetSpeed = 1)
    {
        if (!animator) return;
        // Only a changed target speed retargets the tween and plays it forward.
        if (speedTweener.value != targetSpeed)
        {
            speedTweener.to = targetSpeed;
            speedTweener.PlayForward();
        }

        Turn(position);

        TriggerState(Hash.idMove);
    }

    public override void OnStop()
    {
        if (!animator) return;
        if (speedTweener.value != 0)
        {
            // Plays the speed tween backward while the unit still has speed.
            speedTweener.PlayReverse();
        }

        // Picks a random idle state, when there is one.
        if (idleAnimationStates.Count > 0)
            TriggerState(UnitAppearance.customStateToHash[idleAnimationStates[UnityEngine.Random.Range(0, idleAnimationStates.Count)]]);
    }

    public override void OnDeath()
    {
        if (!animator) return;
        // A running turn is stopped before the death state is triggered.
        StopTurning();
        TriggerState(Hash.idDead);
        StartCoroutine(DisposeRoutine());
    }

    public override void OnPause()
    {
        if (!animator) return;
        StopTurning();
        TriggerState(0);
    }

    private IEnumerator DisposeRoutine()
    {
        // Leaves 2.5 seconds after the death trigger before the Animator is switched off.
        yield return new WaitForSeconds(2.5f);
        // уменьшаем нагрузку CPU снижением рантайм затрат на анимацию, блокируя компонент Animator
        animator.enabled = false;
    }

    public override void OnAttack(Vector3 position)
    {
        if (!animator) return;
        Turn(position);
        TriggerState(Hash.idAttack);
    }

    public void Turn(Vector3 target)
    {
        // String-based coroutine calls let a new turn replace a running one; the string must match
        // the method name.
        StopCoroutine("TurnRoutine");
        StartCoroutine("TurnRoutine", target);
    }

    public void StopTurning()
    {
        StopCoroutine("TurnRoutine");
    }

    private IEnumerator TurnRoutine(Vector3 target)
    {
        var targetRotation = Quaternion.LookRotation(
            target - transform.position,
            Vector3.up
        );
        // Keeps only the yaw, so the unit turns about the vertical axis without tilting toward
        // higher or lower targets.
        targetRotation.eulerAngles = new Vector3(0, targetRotation.eulerAngles.y, 0);

        // Unity's quaternion inequality is approximate, so the loop ends once the Lerp gets close
        // enough to the target.
        while (targetRotation != transform.rotation)
        {
            // Each frame covers deltaTime * 4 of the remaining angle toward the flattened target, about
            // 6.7% at 60 fps, so the turn eases out.
            transform.rotation = Quaternion.Lerp(
                transform.rotation,
                targetRotation,
                Time.deltaTime * angularSpeed
            );

            yield return null;
        }
    }

    public override void TurnToPlayer()
    {
        // Turns toward a fixed far point at (1000, 0, 1000) in world space.
        Turn(new Vector3(1000, 0, 1000));
    }

    private void SetToFlash()
    {
        flashTweener = gameObject.AddComponent <FloatLinearTweener>();
        flashTweener.Set(0, 0, 0.4f,
            2.5f, 1.5f, (value =>
            {
                // Reading material gives this renderer its own material instance, so the tint does
                // not spread to other renderers sharing it.
                shape.material.color = Color.Lerp(tintColor, flashColor, value);
            }), (direction =>
            {
                // When the forward play ends, the tween plays back, so each flash brightens and
                // then fades.
                if (direction) flashTweener.PlayReverse();
            }));
        flashTweener.ResetToBeginning();
    }

    public override void Flash()
    {
        flashTweener.PlayForward();
    }
}
