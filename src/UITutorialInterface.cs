/*
 * Runs a single tutorial popup window. Static Show fills in its text, next-step callback, screen
 * corner and optional speaker, and static Hide or a camera click closes it. The static members
 * reach the window through an instance field that Awake sets, so they work only after that Awake
 * has run. A pending OnNext callback runs when it is replaced, when Next is pressed or when the
 * window closes, and it is cleared first each time. A close requested through TryClose is delayed
 * two frames, and reopening cancels it. The speaker is either a cached display copy of a prefab
 * under mobParent or, for a live entity, a tail that follows it on screen every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;

using JetBrains.Annotations;

using UnityEngine;
using UnityEngine.UI;

public class UITutorialInterface : WindowBase {
    [SerializeField]
    private Button nextButton;

    [SerializeField]
    private Text text;

    private event Action OnNext;

    [SerializeField]
    private GameObject defaultMob;

    [SerializeField]
    private GameObject place;

    [SerializeField]
    private GameObject dialogBubble;

    [SerializeField]
    private BubbleDialog dialogBubblePrefab;

    public static BubbleDialog DialogBubblePrefab {
        get { return instance.dialogBubblePrefab; }
    }

    [SerializeField]
    private RectTransform tail;

    [SerializeField]
    private GameObject mobPanel;

    private static UITutorialInterface instance;

    /// <summary>
    /// True only from Show until the next frame; Hide(true) checks it and leaves a popup alone
    /// during that frame.
    /// </summary>
    private bool justShown;
    /// <summary>
    /// Non-null while a deferred close is pending; TryClose checks it so that only one is started.
    /// </summary>
    private Coroutine CloseRoutine;

    private EntityBase speakerMob;
    private EntityState prevState;
    private Vector3 dialogPosition;
    private RectTransform dialogRect;
    private RectTransform parentRect;
    private Vector3 offset;

    private Vector2 startTailSize;

    /// <summary>
    /// Static hooks raised from OnOpen and OnClose with this window as the argument.
    /// </summary>
    public static Action<WindowBase> onTutorialOpen, onTutorialClose;

    public static Button NextButton {
        get { return instance.nextButton; }
    }

    /// <summary>
    /// Deferred by two frames so a close request raised during input handling finishes before the
    /// window hides; OnNext is taken and cleared before the silent close and runs after it, so it
    /// fires at most once and a popup that it shows keeps its own OnNext.
    /// </summary>
    private IEnumerator TimeoutClose() {
        yield return null;
        yield return null;

        var next = OnNext;
        OnNext = null;
        Close(silent: true);
        next?.Execute();
        CloseRoutine = null;
    }

    private IEnumerator JustShownRoutine() {
        justShown = true;
        yield return null;
        justShown = false;
    }

    /// <summary>
    /// Always returns false. It only schedules TimeoutClose when the window is open, active and not
    /// already closing, so repeated requests within those two frames start one coroutine.
    /// </summary>
    protected override bool TryClose() {
        if (IsOpened && gameObject.activeSelf && CloseRoutine == null) {
            CloseRoutine = StartCoroutine(TimeoutClose());
        }

        return false;
    }

    /// <summary>
    /// Called from OnOpen and Show so that a close scheduled earlier cannot hide a window that has
    /// just been shown again.
    /// </summary>
    private void CloseCancel() {
        if (CloseRoutine != null) {
            StopCoroutine(CloseRoutine);
            CloseRoutine = null;
        }
    }

    /// <summary>
    /// Bound to the Next button in Awake.
    /// </summary>
    private void NextStep() {
        Close();
        // Cleared before it runs, so a popup that it shows keeps its own OnNext.
        var next = OnNext;
        OnNext = null;
        next?.Execute();
    }

    [SerializeField]
    private RectTransform mainPanel;

    /// <summary>
    /// Caches the dialog bubble's starting local position, its RectTransform and parent, and the
    /// tail's starting size before anything moves them. OnOpen restores the position and AttachTail
    /// restores the size from these.
    /// </summary>
    protected override void Awake() {
        instance = this;
        dialogPosition = dialogBubble.transform.localPosition;
        dialogRect = (RectTransform)dialogBubble.transform;
        parentRect = (RectTransform)dialogRect.parent;
        startTailSize = tail.sizeDelta;
        nextButton.onClick.AddListener(NextStep);
    }

    [SerializeField, Candlelight.PropertyBackingField("Position")]
    private TutorialPosition position;

    public override void OnOpen() {
        CloseCancel();
        onTutorialOpen?.Execute(this);
        speakerMob = null;

        if (speakerMob != null && speakerMob.ViewGameObject != null) {
            mobParent.SetActive(false);
            place.SetActive(false);
            prevState = speakerMob.CurrentEntityState;
            speakerMob.StateChange(EntityState.MoveToAnimal);

            var t = speakerMob.ViewGameObject.GetComponentInChildren<UnityEngine.Animator>();
            if (t != null) { t.Play("Hello"); }

            GameCamera.instance.Follow(speakerMob.ViewObjectTransform);
            GameCamera.instance.Zoom(0f);
        } else {
            mobParent.SetActive(true);
            place.SetActive(true);
            dialogBubble.transform.localPosition = dialogPosition;
        }
    }

    /// <summary>
    /// Each frame after layout, it projects the speaker's position plus offset to the screen with
    /// Camera.main, then into the bubble parent's local space through the HUD camera, so the bubble
    /// tracks the speaker.
    /// </summary>
    private void LateUpdate() {
        if (speakerMob == null) { return; }
        var pos = RectTransformUtility.WorldToScreenPoint(Camera.main, speakerMob.ViewObjectWorldPosition + offset);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, pos, HUD.Camera, out pos);
        dialogRect.localPosition = pos;
    }

    /// <summary>
    /// OnNext runs here too, so closing by click or Hide still advances the tutorial; it is cleared
    /// before it runs so NextStep cannot fire it twice and a popup that it shows keeps its own.
    /// </summary>
    public override void OnClose() {
        // The camera zooms back, and the speaker's earlier state is restored only when the player
        // level is at least 3.
        if (speakerMob != null) {
            GameCamera.instance.Zoom(GameCamera.ZoomLevel.Close);
            if (Player.Current.level >= 3) { speakerMob.StateChange(prevState); }
        }

        // Removes any subscription that Show added, so a later popup without it is not closed by
        // camera clicks.
        GameCamera.OnClick -= OnClick;

        var next = OnNext;
        OnNext = null;
        next?.Execute();

        onTutorialClose?.Execute(this);
    }

    private void OnClick(Transform _transform) {
        Close();
    }

    /// <summary>
    /// Создать обучающую палпань
    /// </summary>
    /// <param name="_text">текст</param>
    /// <param name="_onNext">следующий шаг (кнопка "Далее")</param>
    /// <param name="_position">позиция палпани</param>
    public static void Show(string _text, [CanBeNull] Action _onNext, TutorialPosition _position = TutorialPosition.TopLeft, bool _forceButton = false, UnityEngine.Object mob = null, bool _closeOnAnyClick = false) {
        // A callback still pending from the previous popup runs before it is replaced, so chained
        // Show calls do not skip a step.
        var window = GUIManager.Instance.GetWindow<UITutorialInterface>();
        window.text.text = _text;
        window.OnNext?.Execute();
        window.OnNext = _onNext;
        // The Next button appears only when there is a callback to run.
        window.nextButton.gameObject.SetActive(_onNext != null);

        // Removing before adding means repeated Show calls never stack the handler.
        GameCamera.OnClick -= window.OnClick; // just in case
        // && binds tighter than ||, so clicks close the window when _closeOnAnyClick is set, or
        // when there is no callback and _forceButton is set. For example, (null, true, false)
        // subscribes, while (callback, true, false) does not.
        if (_onNext == null && _forceButton || _closeOnAnyClick) {
            GameCamera.OnClick += window.OnClick;
        }

        window.CloseCancel();
        if (!window.IsOpened) { window.Open(); }

        window.SetPosition(_position);

        // A coroutine can only be started on an active GameObject.
        if (window.gameObject.activeSelf) {
            window.StartCoroutine(window.JustShownRoutine());
        }

        Transform tailTarget = null;

        // The entity's view is created first. The tail follows that view only if it exists and no
        // opened window lacks both the DoesNotCloseGameMenu and AllowMiniMenu flags; otherwise the
        // entity is swapped for its data prefab.
        if (mob is EntityBase entity) {
            entity.ViewObjectCreate();
            if (entity.ViewObject != null && !GUIElement<WindowBase>.Opened.Contains(t => !((t.Settings & WindowSettingsFlag.DoesNotCloseGameMenu) > 0 || (t.Settings & WindowSettingsFlag.AllowMiniMenu) > 0))) {
                tailTarget = entity.ViewObjectTransform;
            } else {
                mob = entity.EntityData.prefab;
            }
        }

        // Only a live entity with a tail target gets the tail. Every other case shows a panel
        // copy, where a mob that is not a GameObject becomes null through the as cast and
        // ShowMobsPrefab replaces it with defaultMob.
        if (mob == null || mob is GameObject || tailTarget == null) {
            window.AttachTail(null);
            window.mobPanel.SetActive(true);
            window.ShowMob(mob as GameObject);
        } else {
            window.mobPanel.SetActive(false);
            window.HideMobsPrefabs();
            window.AttachTail(tailTarget);
        }
    }

    public TutorialPosition Position {
        get => position;
        set => SetPosition(value);
    }

    /// <summary>
    /// An unchanged position returns early, so a call with the serialized starting value does not
    /// recompute the layout.
    /// </summary>
    private void SetPosition(TutorialPosition _position) {
        if (position == _position) {
            return;
        }

        // Top covers TopLeft, TopRight and Top, while left covers TopLeft, BottomLeft, Top and
        // Bottom. BottomRight and OverHead are therefore laid out bottom-right.
        var top = _position == TutorialPosition.TopRight || _position == TutorialPosition.TopLeft || _position == TutorialPosition.Top;
        var left = _position == TutorialPosition.TopLeft || _position == TutorialPosition.BottomLeft || _position == TutorialPosition.Top || _position == TutorialPosition.Bottom;

        // Both anchors go to one corner: x is 0 on the left or 1 on the right, and y is 1 at the
        // top or 0 at the bottom.
        mainPanel.anchorMin = new Vector2(left ? 0 : 1, top ? 1 : 0);
        mainPanel.anchorMax = mainPanel.anchorMin;

        // Right-hand positions are mirrored by an x scale of -1, and the panel and Next button
        // copy the same scale.
        text.rectTransform.localScale = left ? Vector3.one : new Vector3(-1, 1, 1);
        mainPanel.localScale = text.rectTransform.localScale;
        nextButton.transform.localScale = mainPanel.localScale;

        // Offsets the panel by its pivot. With pivot.y 0.5 and height 200, top gives (0.5 - 1) *
        // 200 = -100 and bottom gives 0.5 * 200 = 100.
        mainPanel.anchoredPosition = new Vector2(0, ((top ? mainPanel.pivot.y - 1 : mainPanel.pivot.y)) * mainPanel.rect.height);

        position = _position;
    }

    private Coroutine tailRoutine;
    /// <summary>
    /// Stops any running tail routine first, so only one routine moves the tail.
    /// </summary>
    private void AttachTail(Transform _target) {
        Extensions.StopCoroutine(this, ref tailRoutine);

        if (_target == null) {
            var parent = (RectTransform) tail.parent;
            var pos = parent.InverseTransformPoint(place.transform.position);
            // Without a target, the tail sits 64 units right of the place object's x in the tail
            // parent's space and returns to its starting size.
            tail.localPosition = new Vector3(pos.x + 64, tail.localPosition.y, 0);
            tail.sizeDelta = startTailSize;
            return;
        }

        tailRoutine = StartCoroutine(AttachTailRoutine(_target));
    }

    /// <summary>
    /// Each frame it maps the target from the game camera's screen space into HUD camera world
    /// space, then into the tail parent's local space. It then eases the tail, and for Top or
    /// Bottom also the panel, towards that point.
    /// </summary>
    private IEnumerator AttachTailRoutine(Transform _target) {
        var tailParent = (RectTransform) tail.parent;
        var tailW = tailParent.rect.width;
        var tailHW = tailW * .5f;
        var tailHH = Screen.height * .5f;

        var panelParent = (RectTransform) mainPanel.parent;

        // Starts large so that the first Lerp factors (10000 and 25000) clamp to 1 and snap
        // everything into place. After that they are 10 or 25 times the frame time, for example
        // about 0.167 and 0.417 at 60 fps.
        float delta = 1000;

        // Runs while the target exists; a destroyed Unity object compares equal to null, which
        // ends the loop.
        while (_target != null) {
            var toScreenPoint = GameCamera.instance.camera.WorldToScreenPoint(_target.position);
            var camera = HUD.Camera;
            var targetUIPos = camera.ScreenToWorldPoint(toScreenPoint);

            if (position == TutorialPosition.Top || position == TutorialPosition.Bottom) {
                var tailWorldPos = tailParent.InverseTransformPoint(targetUIPos);
                // The x is clamped to between 0 and the parent width minus the panel width, so the
                // panel stays inside its parent.
                mainPanel.anchoredPosition = Vector3.Lerp(mainPanel.anchoredPosition, new Vector3(Mathf.Clamp(tailWorldPos.x, 0, panelParent.rect.width - mainPanel.rect.width), mainPanel.anchoredPosition.y, 0), 10 * delta);
            }

            {
                var tailWorldPos = tailParent.InverseTransformPoint(targetUIPos);

                // x == 1
                var visibleX = Mathf.Max(0, 1.5f - Mathf.Abs((tailWorldPos.x / tailHW) - 1));
                // y == 1
                var visibleY = Mathf.Max(0, 2.0f - Mathf.Abs((toScreenPoint.y / tailHH) - 1));
                // 0 <= x, y <= 1
                var visible = Mathf.Clamp01(visibleX * visibleY);
                // visibleX is 1.5 when the target's x is half the tail parent width and 0.5 when
                // it is at x 0. visibleY is 2 at mid-screen height and 1 at the top or bottom
                // edge. At x 0 and mid-height the product is 1, which means full size; any product
                // under 0.5 shrinks the tail to zero.
                if (visible < .5f) { visible = 0f; }

                // The tail's x is clamped to between 0 and the parent width, and it eases at 25
                // times the frame time, faster than the size change.
                tail.localPosition = Vector3.Lerp(tail.localPosition, new Vector3(Mathf.Clamp(tailWorldPos.x, 0, tailW), tail.localPosition.y, 0), 25 * delta);
                tail.sizeDelta = Vector3.Lerp(tail.sizeDelta, startTailSize * visible, 10 * delta);
            }

            yield return null;
            delta = Time.deltaTime;
        }

        yield return null;
        tail.gameObject.SetActive(false);
    }

    /// <summary>
    /// With _weak set, the hide is skipped while justShown is true, so only a non-weak call can
    /// close a popup in the frame it was shown.
    /// </summary>
    public static void Hide(bool _weak = false) {
        var window = GUIManager.Instance.GetWindow<UITutorialInterface>();
        if (window.IsOpened) {
            if (!_weak || !window.justShown) {
                window.Close();
            }
        }
    }

    /// <summary>
    /// A window that is still active but already closing counts as not open.
    /// </summary>
    public static bool IsOpen() {
        var window = GUIManager.Instance.GetWindow<UITutorialInterface>();
        return window.gameObject.activeSelf && !window.isClosing;
    }

    public void ShowMob(GameObject entityCustomer) {
        ShowMobsPrefab(entityCustomer);
    }

    [SerializeField]
    private float animDelay = 8;
    public GameObject mobParent;

    Coroutine animationRoutine;
    List<GameObject> allMobs = new List<GameObject>();

    private void HideMobsPrefabs()   {
        foreach (GameObject mob in allMobs) {
            mob.SetActive(false);
        }
    }

    /// <summary>
    /// offset defaults to one unit up and becomes the minimum corner of the first child collider's
    /// bounds when one is found.
    /// </summary>
    private void SetMob(GameObject mob) {
        defaultMob = mob;
        offset = Vector3.up;

        var mobCollider = mob.GetComponentInChildren<Collider>();
        if (mobCollider == null) { return; }

        offset = mobCollider.bounds.min;
    }

    /// <summary>
    /// Reuses the cached copy whose name matches the prefab and restarts its animation loop;
    /// otherwise it builds a new copy. A null prefab falls back to defaultMob.
    /// </summary>
    private void ShowMobsPrefab(GameObject prefab) {
        HideMobsPrefabs();

        if (prefab == null) {
            prefab = defaultMob;
        }

        foreach (GameObject mob in allMobs) {
            if (prefab.name == mob.name) {
                mob.gameObject.SetActive(true);
                UnitAppearance.StartAnimationLoop(mob.GetComponent<UnitAppearance>(), this, ref animationRoutine);
                return;
            }
        }

        SetMobsPrefab(prefab);
    }

    private void SetMobsPrefab(GameObject prefab) {
        // Instantiate adds a clone suffix to the name, so copying the prefab's name is what lets
        // ShowMobsPrefab find this copy later.
        var newMob = Instantiate(prefab);
        newMob.name = prefab.name;
        allMobs.Add(newMob);

        // Gameplay scripts and the box collider are switched off, leaving the copy as display
        // only.
        var appearance = newMob.GetComponent<UnitAppearance>();
        if (appearance != null) {
            appearance.enabled = false;
        }

        var billboard = newMob.GetComponent<Billboard>();
        if (billboard != null) {
            billboard.enabled = false;
        }

        var unit = newMob.GetComponent<YardUnit>();
        if (unit != null) {
            unit.enabled = false;
        }

        var boxCollider = newMob.GetComponent<BoxCollider>();
        if (boxCollider != null) {
            boxCollider.enabled = false;
        }

        var clicker = newMob.GetComponent<ClickerObject>();
        if (clicker != null) {
            clicker.enabled = false;
        }

        newMob.gameObject.layer = 5;

        newMob.transform.SetParent(mobParent.transform);

        const string layerName = "Overlay";
        var sortingLayerId = SortingLayer.NameToID(layerName);

        // The true argument includes inactive children, so every child gets layer 5 and every
        // sprite renderer moves to the Overlay sorting layer.
        var transforms = newMob.GetComponentsInChildren<Transform>(true);
        newMob.layer = 5;
        foreach (var child in transforms) {
            child.gameObject.layer = 5;
            var spriteRenderer = child.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null) {
                spriteRenderer.sortingLayerID = sortingLayerId;
            }
        }

        newMob.SetActive(false);
        newMob.transform.SetParent(mobParent.transform);
        newMob.transform.localPosition = Vector3.zero;
        // The copy is placed at the panel's origin and mirrored on x.
        newMob.transform.localScale = new Vector3(-1, 1, 1);
        newMob.transform.rotation = new Quaternion(0, 0, 0, 0);
        newMob.SetActive(true);
        allMobs.Add(newMob);

        UnitAppearance.StartAnimationLoop(newMob.GetComponent<UnitAppearance>(), this, ref animationRoutine);
    }

    /// <summary>
    /// SetPosition lays out OverHead like BottomRight, because it is in neither the top set nor the
    /// left set.
    /// </summary>
    public enum TutorialPosition {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        OverHead,
        Top,
        Bottom,
    }
}
