using System;
using Mimenia.SDK.Tutorial;

/// <summary>
/// Runs the Action given in code when its turn comes (branches add it at run time), then completes at once.
/// </summary>
public class TutorialActionExecute : TutorialAction
{
	public Action Action;

	protected override void Begin()
	{
		Action.Execute();
		Complete();
	}
}
