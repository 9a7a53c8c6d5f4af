/*
 * Destroys the owner's targets. With animation off it destroys them and completes at once.
 * Otherwise it collects view transforms, starts a staggered shrink on each, and destroys the
 * targets when the sequence ends. FirstTargetOnly limits each step to the first usable target,
 * taking entities before world-space UI objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionDestroy : TutorialAction {
	public new const string Name = "Entities/Destroy";

	public bool WaitForAnimation;
	public bool UsePuffEffect;
	public bool FirstTargetOnly = true;
	public bool UseAnimation = true;

	protected override void Begin() {
		if (!UseAnimation) {
			DestroyTargets();
			Complete();
		} else {
			var viewTargets = new List<Transform>(Owner.Targets.Count + Owner.UITargets.Count);
			foreach (var target in Owner.Targets) {
				if (target == null || target.ViewObject == null) {
					continue;
				}
				viewTargets.Add(target.ViewObjectTransform);
				if (FirstTargetOnly) {
					break;
				}
			}

			// UI targets are used when all targets are wanted, or as a fallback when no entity had
			// a view object. RectTransform elements are skipped.
			if (!FirstTargetOnly || viewTargets.Count == 0) {
				foreach (var uiTarget in Owner.UITargets) {
					if (uiTarget == null || uiTarget.transform is RectTransform) {
						continue;
					}
					viewTargets.Add(uiTarget.transform);
					if (FirstTargetOnly) {
						break;
					}
				}
			}

			if (viewTargets.Count >= 0) {
				// Without WaitForAnimation the stage completes now, and the routine's later
				// Complete returns early on the IsComplete guard.
				Player.Current.StartCoroutine(routine(viewTargets));
				if (!WaitForAnimation) {
					Complete();
				}
			} else {
				Complete();
			}
		}
	}

	/// <summary>
	/// Tweens start 0.1 s apart, and destruction follows 0.4 s after the last wait. For example,
	/// three targets are destroyed about 0.7 s after the first frame.
	/// </summary>
	private IEnumerator routine(List<Transform> _targets) {
		yield return null;
		foreach (var target in _targets) {
			StartCoroutine(KillIt(target));
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.4f);
		DestroyTargets();
		Complete();
	}

	private IEnumerator KillIt(Transform _target) {
		yield return null;
		// Keeps the sign of the x scale so mirrored objects stay mirrored while they shrink to
		// zero over 0.5 s. The puff plays at the saved start position once the tween has had time
		// to end.
		var xRot = _target.localScale.x > 0 ? 1 : -1;
		var pos = _target.position;
		TweenScaleMulti.Begin(_target.gameObject, 0.5f, _target.localScale,
			new Vector3(xRot * 1, 1, 1),
			new Vector3(xRot * 1.2f, 0.9f, 1.2f),
			new Vector3(xRot * 1.15f, 0.95f, 1.15f),
			new Vector3(xRot * 1.1f, 1.1f, 1.1f),
			new Vector3(xRot * 1, 1, 1),
			Vector3.zero
			);
		if (UsePuffEffect) {
			yield return new WaitForSeconds(0.5f);
			ClickerObjectBase.PlayPuff(pos);
		}
	}

	private void DestroyTargets() {
		foreach (var target in Owner.Targets) {
			if (target == null) {
				continue;
			}
			target.Destroy(false, true);
			if (FirstTargetOnly) {
				return;
			}
		}
		foreach (var target in Owner.UITargets) {
			if (target == null || target.transform is RectTransform) {
				continue;
			}
			Destroy(target);
			if (FirstTargetOnly) {
				return;
			}
		}
	}
}
