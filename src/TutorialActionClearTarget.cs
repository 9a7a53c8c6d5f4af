/*
 * Empties the owner's entity list, UI list or both according to the two flags. It then asks the
 * camera to recompute its restrictions and completes.
 */
using Mimenia.SDK.Tutorial;

/// <summary> Очищает список объектов, который получает событие </summary>
public class TutorialActionClearTarget : TutorialAction {
	public new const string Name = "Targets/Clear";
	public new const string Description = "Сбрасывает список целей.";
	

	public bool ClearEntities = true;

	public bool ClearUIs = true;
	
	protected override void Begin() {
		if (ClearEntities) {
			Owner.Targets.Clear();
		}
		if (ClearUIs) {
			Owner.UITargets.Clear();
		}
		GameCamera.UpdateRestrictions();
		Complete();
	}
}
