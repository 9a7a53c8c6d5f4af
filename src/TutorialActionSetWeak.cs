/*
 * Copies IsWeak onto the owning tutorial's weak flag and completes immediately, so later steps run
 * under the new setting.
 */
using Mimenia.SDK.Tutorial;

/// <summary>
/// Установить/снять признак 'слабый туториал'
/// </summary>
public class TutorialActionSetWeak : TutorialAction
{
    public const string Name = "Misc/SetWeak";

    public const string Description = "Слабые туториалы не препятствуют сохранению игры.";

    public bool IsWeak = true;

    protected override void Begin()
    {
        Owner.IsWeak = IsWeak;
        Complete();
    }
}
