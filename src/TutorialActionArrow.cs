/*
 * Hides the root tutorial's floating hints, then shows an arrow or an animated hand path over the
 * owner's targets, as chosen by ArrowMode. Null entries are skipped in every loop, and the stage
 * completes right after setup.
 */
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionArrow : TutorialAction {
	public new const string Name = "Misc/Arrow";

	public enum Mode : byte {
		FirstEntity,
		FirstUI,
		UI2Entity,
		Entity2UI,
		Hide,
		UIs,
		Entities,
		SwapClear
	}

	public Mode ArrowMode;
	public Vector3 Side = Vector3.zero;
	public float ArrowRotation;

	protected override void Begin() {
		FloatingGUI.Hide(Root);
		// Hide has no case, so that mode only performs the FloatingGUI.Hide call above.
		switch (ArrowMode) {
			// Single-target modes break after the first non-null entry, so only that target gets
			// the arrow.
			case Mode.FirstEntity:
				foreach (var target in Owner.Targets) {
					if (target == null) {
						continue;
					}
					FloatingGUI.ArrowShow(Root, target, Side, ArrowRotation);
					break;
				}
				break;
			case Mode.FirstUI:
				foreach (var uiTarget in Owner.UITargets) {
					if (uiTarget == null) {
						continue;
					}
					FloatingGUI.ArrowShow(Root, uiTarget.transform, Side, ArrowRotation);
					break;
				}
				break;
			// The hand starts at the first non-null UI target, then visits every non-null entity,
			// each point raised half a unit.
			case Mode.UI2Entity: {
					foreach (var uiTarget in Owner.UITargets) {
						if (uiTarget == null) {
							continue;
						}
						FloatingGUI.HandBegin(Root, uiTarget.transform, Easing.easeInOutBack);
						break;
					}
					foreach (var target in Owner.Targets) {
						if (target == null) {
							continue;
						}
						FloatingGUI.HandAppend(Root, target, Easing.easeInOutCirc, Vector3.up * 0.5f);
					}
				}
				break;
			// This is the reverse of UI2Entity: the path starts on the first entity's view
			// transform and then appends each UI target.
			case Mode.Entity2UI: {
					foreach (var target in Owner.Targets) {
						if (target == null) {
							continue;
						}
						FloatingGUI.HandBegin(Root, target.ViewObjectTransform, Easing.easeInOutBack);
						break;
					}
					foreach (var uiTarget in Owner.UITargets) {
						if (uiTarget == null) {
							continue;
						}
						FloatingGUI.HandAppend(Root, uiTarget.transform);
					}
				}
				break;
			case Mode.Entities:
				foreach (var target in Owner.Targets) {
					if (target == null) {
						continue;
					}
					FloatingGUI.HandAppend(Root, target, Easing.easeInOutCirc, Vector3.up * 0.5f);
				}
				break;
			case Mode.UIs:
				foreach (var uiTarget in Owner.UITargets) {
					if (uiTarget == null) {
						continue;
					}
					FloatingGUI.HandAppend(Root, uiTarget.transform, Easing.easeInOutBack);
				}
				break;
			case Mode.SwapClear:
				foreach (var uiTarget in Owner.UITargets) {
					if (uiTarget == null) {
						continue;
					}
					FloatingGUI.HandBegin(Root, uiTarget.transform, Easing.easeInOutBack);
					break;
				}
				var firstTarget = Owner.Targets.First<EntityBase>(null);
				if (firstTarget != null) {
					// f takes 0, π, 2π, 3π and 4π, giving five points. The x and z values flip
					// sign each step, so the hand swings back and forth, while y, cos(f/5), falls
					// from 1 to about -0.81. Side scales each axis, so a zero Side puts every
					// point on the target.
					for (float f = 0f; f < Mathf.PI * 5f; f += Mathf.PI) {
						FloatingGUI.HandAppend(Root, firstTarget, Easing.easeInOutCirc, Vector3.Scale(new Vector3(Mathf.Cos(f - Mathf.PI/4f), Mathf.Cos(f / 5f), Mathf.Sin(f - Mathf.PI / 4f)), Side));
					}
				}
				break;
		}
		Complete();
	}

	public TutorialActionArrow Set(Mode _arrowMode = Mode.FirstEntity, Vector3 _side = default(Vector3), float _rotation = 0f) {
		ArrowMode = _arrowMode;
		Side = _side;
		ArrowRotation = _rotation;
		return this;
	}
}
