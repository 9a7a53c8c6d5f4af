/*
 * Registers camera control blocks and permissions keyed by the owning controller, then completes
 * immediately. Each flag chooses whether the owner's entity or UI target list is passed with the
 * permissions, or null.
 */
using Mimenia.SDK.Tutorial;

/// <summary> Ограничивает управление. </summary>
public class TutorialActionCtrl : TutorialAction {
	public new const string Name = "Camera/SetRestrictions";
	public new const string Description = "Устанавливает ограничения на управление, привязанные к данному туториалу. Они автоматически отменяются в конце туториала.";

	public GameCamera.Restrictions Permissions;
	public GameCamera.Restrictions Restrictions = GameCamera.Restrictions.Everything;
	public bool AllowTargets = true;
	public bool AllowUITargets = true;
	
	protected override void Begin() {
		// Block is applied before Allow, and both use the same owner key.
		GameCamera.Block((UnityEngine.Object)Owner, Restrictions);
		GameCamera.Allow((UnityEngine.Object)Owner, Permissions, AllowTargets ? Owner.Targets : null, AllowUITargets ? Owner.UITargets : null);
		Complete();
	}
}
