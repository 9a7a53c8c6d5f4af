/*
 * Completes on the first GameCamera click, whatever it hit; End removes the static handler again.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
/// <summary>
/// Срабатывает при клике по полю
/// </summary>
public class TutorialConditionAnyclick : TutorialCondition
{
    public const string Name = "Conditions/AnyClick";
	public const string Description = "Срабатывает при любом клике";


	protected override void Begin()
	{
        
            GameCamera.OnClick += OnClick;
        
	}

	void OnClick(UnityEngine.Transform obj)
	{
		Complete();
	}

	protected override void End()
	{
        
            GameCamera.OnClick -= OnClick;
        
	}
}
