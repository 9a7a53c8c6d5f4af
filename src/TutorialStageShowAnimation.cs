/*
 * Plays a chosen animation in the shared UITraningAnim window and completes the step when that
 * window closes, letting camera input reach its OK button meanwhile.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialStageShowAnimation : TutorialAction
{
    public const string Name = "Windows/ShowAnimation";

    public const string Description = "Открывает окно с анимацией.";

    [Tooltip("Тип анимации")]
    public TraningAnimationEnum typeAnim;

    protected override void Begin()
    {
        GameCamera.Allow(this, GameCamera.Restrictions.None, window: UITraningAnim.instance.okButton.gameObject);
        UITraningAnim.instance.PlayAnim(typeAnim, true);
        // Subscribed after playing, so the step stays open until the window closes.
        UITraningAnim.instance.OnThisClosed += base.Complete;
    }

    protected override void End()
    {
        // Undoes Begin, so a later close does not complete this step again.
        UITraningAnim.instance.OnThisClosed -= base.Complete;
        GameCamera.Disallow(this);
    }
}
