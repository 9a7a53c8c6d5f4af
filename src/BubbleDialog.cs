/*
 * Shows a tutorial speech bubble over an entity, reusing that entity's existing "dlg" bubble if
 * there is one, and links it to a tutorial stage whose stop event closes it. Each dialog holds one
 * pending callback, which runs at most once: when new text replaces the old, when the dialog
 * closes, or when it is disabled. A static list of enabled dialogs lets Hide close every dialog
 * that belongs to one stage. Update slides the bubble sideways to follow its world position on
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BubbleDialog : Bubble, IPointerClickHandler {
	public Text Text;
	public Animation Anims;
	public Button NextButton;
	public GraphicRaycaster Raycaster;
	public Transform CameraTarget;
	public RectTransform MoveableBubble;
	private static List<BubbleDialog> Opened = new List<BubbleDialog>();
	public string ShowAnimation = "Show";
	public string HideAnimation = "Hide";
	private Action onNext;
	public ITutorialStageController OwnerTutorial { get; private set; }
	private bool isClosing;

	/// <summary>
	/// Swaps in the first entity built from the speaker prefab when a prefab is given and the
	/// target is null or comes from another prefab.
	/// </summary>
	public static EntityBase GetTarget(EntityBase _target, GameObject _speakerPrefab) {
		if(_speakerPrefab != null) {
			if(_target == null || _target.EntityData.prefab != _speakerPrefab) {
				_target = Player.Active.Entities.GetEntity(
						_e => _e.EntityData.prefab == _speakerPrefab
				);
			}
		}
		return _target;
	}
	
	public static BubbleDialog Show(
			EntityBase _target,
			ITutorialStageController _owner,
			string _text,
			bool _closeOnAnyClick,
			bool _showButton,
			Action _onNext
	) {
		if(_target == null) {
			return null;
		}
		if(_target.ViewObject == null) {
			_target.ViewObjectCreate();
		}
		
		BubbleDialog _dialog = null;
		BubbleGroup _group = Bubbles.Get(_target.BubbleNode, "dlg");
		if(_group != null) {
			// Reuses the first bubble of an existing dialog group, so a repeated Show updates the
			// text instead of stacking bubbles.
			_dialog = _group.bubbles.First(null) as BubbleDialog;
		}
		if(_dialog == null) {
			_dialog = Bubbles.BPrefab(UITutorialInterface.DialogBubblePrefab.gameObject).GetComponent<BubbleDialog>();
			Bubbles.ShowCustom(_target.BubbleNode, "dlg", _dialog);
		}
		_dialog.Init(_owner, _text, _closeOnAnyClick, _showButton, _onNext);
		// The camera is not pulled to the dialog while the map is in drag mode.
		if(_dialog.CameraTarget != null && Map.instance.currentMode != Map.MapControlMode.Drag) {
			GameCamera.instance.Follow(_dialog.CameraTarget);
		}
		return _dialog;
	}

	public static void Hide(ITutorialStageController _owner) {
		for(int i = Opened.Count - 1; i >= 0; i--) {
			if(Opened[i].OwnerTutorial == _owner) {
				Opened[i].Close();
			}
		}
	}

	public void Init(ITutorialStageController _owner,
			string _text,
			bool _closeOnAnyClick,
			bool _showButton,
			Action _onNext
	) {
		// Moves the stop subscription to the new owner; if the hide animation was running, the
		// show animation restarts so a reused dialog reappears.
		if(OwnerTutorial != null) {
			OwnerTutorial.OnStopEvent -= Close;
		}
		OwnerTutorial = _owner;
		OwnerTutorial.OnStopEvent += Close;
		if(isClosing) {
			isClosing = false;
			Anims.Stop();
			Anims.Play(ShowAnimation);
		}

		NextButton.gameObject.SetActive(_showButton);
		Raycaster.enabled = _showButton;
		GameCamera.OnClick -= CloseOnAnyClick;
		if(_closeOnAnyClick) {
			GameCamera.OnClick += CloseOnAnyClick;
		}
		isClosing = false;
		Text.text = _text;
		SetPosition(GetDesiredPos());
		// Runs the previous callback before storing the new one, so a replaced callback still
		// fires.
		onNext.Execute();
		onNext = _onNext;
	}

	private float currentPos;
	public void SetPosition(float _percentage) {
		_percentage = Mathf.Clamp(_percentage, -0.5f, 0.5f);
		currentPos = _percentage;
		Vector2 v = MoveableBubble.anchoredPosition;
		// A percentage of -0.5 puts x at 0, 0 puts it at minus half the parent width, and 0.5 puts
		// it at minus the full width.
		v.x = ((RectTransform) MoveableBubble.parent).rect.width * (-_percentage - 0.5f);
		MoveableBubble.anchoredPosition = v;
	}

	private float GetDesiredPos() {
		float x = GameCamera.instance.camera.WorldToScreenPoint(transform.position).x - Screen.width * 0.5f;
		// With a screen width of 1000, a bubble width of 400 and the object at screen x 800:
		// (800-500)/600*2 = 1, which SetPosition clamps to 0.5.
		return x / (Screen.width - MoveableBubble.rect.width) * 2;
	}

	private void Update() {
		float desiredPos = GetDesiredPos();
		// Dead zone of about 0.33 at 16:9; only the offset beyond it moves the bubble, at a rate
		// rising with its square root and capped at 1.
		float acceptableDelta = 0.15f + 0.1f * Screen.width / Screen.height;
		float factor = Mathf.Min(Mathf.Pow(Mathf.Max(0, Mathf.Abs(desiredPos - currentPos) - acceptableDelta), 0.5f), 1);
		if(factor > 0) {
			SetPosition(Mathf.Lerp(currentPos, desiredPos, factor * 10 * Time.deltaTime));
		}
	}

	private void Close(ITutorialStageController _tutorialStageController) {
		if(OwnerTutorial == _tutorialStageController) {
			Close();
		}
	}

	public void Close() {
		// Stops the callback and the hide animation from running twice when several close triggers
		// fire.
		if(isClosing) {
			return;
		}
		if(GameCamera.CurrentZoomTargets.Contains(CameraTarget)) {
			GameCamera.instance.StopFollow();
		}
		onNext.Execute();
		onNext = null;
		isClosing = true;
		Anims.Play(HideAnimation);
	}

	public void AnimatorFinish() {
		Bubbles.Hide(Owner, 0.01f);
	}

	private void OnEnable() {
		Opened.Add(this);
		Anims.Play(ShowAnimation);
	}

	private void OnDisable() {
		if(OwnerTutorial != null) {
			OwnerTutorial.OnStopEvent -= Close;
		}
		OwnerTutorial = null;
		onNext.Execute();
		onNext = null;
		Opened.Remove(this);
		GameCamera.OnClick -= CloseOnAnyClick;
	}

	private void CloseOnAnyClick(Transform _transform) {
		Close();
	}

	public void OnPointerClick(PointerEventData eventData) {
		if(eventData.eligibleForClick) {
			Close();
		}
	}
}
