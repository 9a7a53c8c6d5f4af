/*
 * Assigns NewState to every entity in the owner's target list, then completes at once.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionChangeState : TutorialAction {
	public new const string Name = "Entities/ChangeState";
	
	public EntityState NewState;
	
	protected override void Begin() {
		foreach (var target in Owner.Targets) {
			target.CurrentEntityState = NewState;
		}
		Complete();
	}
}
