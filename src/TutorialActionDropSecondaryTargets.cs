/*
 * Keeps only the first entity target by removing the rest from the end. It then refreshes camera
 * restrictions and completes.
 */
using Mimenia.SDK.Tutorial;

public class TutorialActionDropSecondaryTargets : TutorialAction {
	public new const string Name = "Targets/DropSecondary";

	protected override void Begin() {
		for (int i = Owner.Targets.Count - 1; i > 0; i--) {
			Owner.Targets.RemoveAt(i);
		}
		GameCamera.UpdateRestrictions();
		Complete();
	}
}
