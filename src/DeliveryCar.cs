/*
 * Drives the delivery car view for an EntityDelivery: it picks move and idle animations for each
 * leg of the route, and holds back reward effects until the car's reward animation ends. Init
 * subscribes to the owner's reward events. When a reward is paid, StartRecording begins buffering
 * item effects, then PlayAnim collects them and a coroutine releases them after the animation.
 * IsSpeedUp, set by SpeedUp, changes Speed and the move animations until the car becomes available
 * again.
 */
using System;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Pathfinding;
using UnityEngine;

public class DeliveryCar : Vehicle, IEntityView {

    public  float             SpeedUpSpeed = 10f;
    private EntityDelivery    owner;
    public  UnitAppearance2DMechCar Unit;

    /// <summary>
    /// While sped up the car uses SpeedUpSpeed instead of the base speed, which is 10 with the
    /// default.
    /// </summary>
    public override float Speed {
        get {
            return IsSpeedUp ? SpeedUpSpeed : base.Speed;
        }
    }

    protected override void Awake() {
        base.Awake();
        FixedRotation = true;
    }

    protected override void Start() {
    }

    public void Init(EntityBase _base, EntityData _data) {
        owner = _base as EntityDelivery;
        if (owner != null) {
            // StartRecording and PlayAnim read owner, so they only work after Init has found an
            // EntityDelivery.
            owner.OnBeforeTakeReward += StartRecording;
            owner.OnTakeReward += PlayAnim;
        }
    }

    private void Destroy() {
        if (owner == null)
            return;

        owner.OnBeforeTakeReward -= StartRecording;
        owner.OnTakeReward -= PlayAnim;
        owner = null;
    }

    private void StartRecording() {
        owner.Player.Items.EffectDelayBegin();
    }

    private void PlayAnim() {
        // EffectDelayEnd hands back the effects buffered since StartRecording, and the coroutine
        // holds them until the animation finishes.
        StartCoroutine(PlayAnimRoutine(owner.Player.Items.EffectDelayEnd()));
    }

    private IEnumerator PlayAnimRoutine(PlayerItems.EffectStack _items) {
        Unit.TriggerState("take_reward");
        Unit.AnimFwdIdle  = "on_vl";
        Unit.AnimBackIdle = "on_vp";
        // Waiting one frame lets the triggered state become current before its remaining time is
        // read.
        yield return null;
        yield return new WaitForSeconds(Unit.CurrentAnimationTimeLeft());
        foreach (var pair in _items.Stack) {
            pair.Object = gameObject;
            var curItemData = ItemDatabase.instance[pair.ID];
            // Items in a category above Tool are shown as a drop from the car instead of with
            // their default display type.
            if (curItemData.Category > ItemCategory.Tool)
                pair.Type = DisplayType.Drop;
        }
        owner.Player.Items.EffectDelayExecute(_items);
    }

    protected bool IsSpeedUp;

    public override void SpeedUp(EventHandler onReturn = null) {
        IsSpeedUp = true;
        base.SpeedUp(onReturn);
    }

    protected override IEnumerator StartPathPrepareRoutine() {
        // Only when IsGoingBack is set does the car switch its idle animations and wait for the
        // current animation to end before the path starts.
        if (!IsGoingBack)
            yield break;

        Unit.AnimFwdIdle  = "off_vl";
        Unit.AnimBackIdle = "off_vp";
        Unit.OnStop();
        yield return null;
        yield return new WaitForSeconds(Unit.CurrentAnimationTimeLeft());
    }

    protected override void Set(Transform[] path) {
        PathEasing = Easing.linear;
        base.Set(path);
    }

    protected override void OnMove(Transform _trans, Vector3 _positionPrevious, Vector3 _positionCurrent, Quaternion _nodeRotation) {
        // The unit faces a point one unit ahead along the motion, so moving from (0,0,0) to
        // (2,0,0) gives (3,0,0).
        Unit.OnMove(_positionCurrent + (_positionCurrent - _positionPrevious).normalized, 1f);
    }

    protected override void PathBegin() {
        base.PathBegin();
        // Speed-up animations win over the IsGoingBack ones, which win over the default full ones.
        if (IsSpeedUp) {
            Unit.AnimFwdMove  = "mchit_l";
            Unit.AnimBackMove = "mchit_p";
        } else if (IsGoingBack) {
            Unit.AnimFwdMove  = "edet_vl";
            Unit.AnimBackMove = "edet_vp";
        } else {
            Unit.AnimFwdMove  = "edet_vl_full";
            Unit.AnimBackMove = "edet_vp_full";
        }
    }

    protected override void PathDone() {
        // The car becomes available when a leg ends with IsGoingBack false. A leg that ends with
        // IsGoingBack true instead clears IsGoingBack and IsPathReversed, so the next leg runs
        // with both false.
        available = IsGoingBack == false;
        if (!available) {
            IsGoingBack     = false;
            IsPathReversed = false;
        } else {
            OnReturn();
            collider.enabled = true;
        }

        if (owner.ActiveCarQuest != null) {
            Unit.AnimFwdIdle  = "ready";
            Unit.AnimBackIdle = "ready";
        } else {
            Unit.AnimFwdIdle  = "on_vl";
            Unit.AnimBackIdle = "on_vp";
        }

        Unit.OnStop();
        // IsSpeedUp is cleared only on the available branch, so the faster speed also covers the
        // leg that follows the sped-up one.
        if (available)
            IsSpeedUp = false;
    }

}
