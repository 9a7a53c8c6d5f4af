/*
 * Plays an animation in the UITraningAnim window and finishes the step when that window closes.
 * Begin calls GameCamera.Allow with no restrictions and the window's OK button as an exception.
 * End unhooks the close event and calls Disallow, both keyed by this action.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionShowAnimation : TutorialAction
{
    public const string Name = "Windows/ShowAnimation";

    public const string Description = "Открывает окно с анимацией.";

    [Tooltip("Тип анимации")] public TraningAnimationEnum typeAnim;

    [Tooltip("Если ложь - анимацию нельзя пропустить пока она не просмотрена хотя бы 1 раз")]
    public bool CanSkip;

    protected override void Begin()
    {
        UITraningAnim window = GUIManager.Instance.GetWindow<UITraningAnim>();
        GameCamera.Allow(this, restrictions: GameCamera.Restrictions.None,
                         _exceptions: new GameObject[] {window.okButton.gameObject});
        window.PlayAnim(typeAnim, CanSkip);
        window.OnThisClosed += Complete;
    }

    protected override void End()
    {
        UITraningAnim window = GUIManager.Instance.GetWindow<UITraningAnim>();
        window.OnThisClosed -= Complete;
        GameCamera.Disallow(this);
    }
}
