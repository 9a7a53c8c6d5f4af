/*
 * A jumping gift box whose lid bobs, and which fires a one-shot reward callback when tapped.
 * SetIdle runs before every state change: it stops all coroutines and restores the stored start
 * positions and scale, so animations never stack. OpenUp squashes the base, then launches a
 * detached copy of the lid as a bouncing particle and hides the real lid.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using UnityEngine;

public class Present : AnimJumping
{
    public Transform Bottom;
    public Transform Top;

    private Vector3 bottomStartPosition;
    private Vector3 topStartPosition;

    protected override void Awake()
    {
        base.Awake();
        // Start positions are captured once here, so SetIdle can always undo jump offsets.
        bottomStartPosition = Bottom.localPosition;
        topStartPosition = Top.localPosition;
        // The static click event is unsubscribed in OnDestroy. Otherwise it would keep calling
        // into a destroyed box.
        GameCamera.OnClick += this.OnTap;
    }

    protected void OnDestroy()
    {
        GameCamera.OnClick -= this.OnTap;
    }

    public System.Action OnTakeReward;

    public void SetIdle()
    {
        this.StopAllCoroutines();
        this.Bottom.localPosition = bottomStartPosition;
        this.transform.localScale = baseScale;
        this.Top.localPosition = topStartPosition;
        this.Top.gameObject.SetActive(true);
    }

    void OnTap(Transform transform)
    {
        if (!Player.Active.IsCurrent()) return;
        // Only a tap on this box's own transform counts. The callback is cleared after running, so
        // each assigned reward fires once.
        if (this != null && this.transform != null && transform == this.transform && OnTakeReward != null)
        {
            OnTakeReward();
            OnTakeReward = null;
        }
    }

    protected override void OnEnable()
    {
        SetIdle();
        base.OnEnable();
        // The lid bobs at 30% of the jump height.
        StartCoroutine(JumpAnimation(Top, Vector3.up * JumpHeight * 0.3f));
    }

    public void SetJumping()
    {
        SetIdle();
        StartCoroutine(JumpAnimation(transform, (JumpInLocalSpace ? transform.up : Vector3.up) * JumpHeight));
        StartCoroutine(JumpAnimation(Top, Vector3.up * JumpHeight * 0.3f));
    }

    public Coroutine OpenUp()
    {
        SetIdle();
        return StartCoroutine(ROpenUp());
    }

    protected IEnumerator ROpenUp()
    {
        Vector3 bottomScale = Bottom.transform.localScale;
        TweenScaleMulti squash = TweenScaleMulti.Begin(Bottom.gameObject, 0.4f, bottomScale, Vector3.one, new Vector3(1.1f, 0.75f, 1.1f));
        // Waits for the squash tween to end before the lid pops.
        while (squash.enabled)
            yield return null;
        TweenScaleMulti.Begin(Bottom.gameObject, 0.1f, bottomScale, new Vector3(1.1f, 0.85f, 1.1f), new Vector3(0.95f, 1.1f, 0.95f), Vector3.one);
        // The copy is parented to the lid with identity local values, so it takes the lid's exact
        // world pose. It is then unparented with its world pose kept.
        var topCopy = Object.Instantiate(Top.gameObject);
        var topTransform = topCopy.transform;
        topTransform.SetParent(Top, false);
        topTransform.localPosition = Vector3.zero;
        topTransform.localScale = Vector3.one;
        topTransform.localRotation = Quaternion.identity;
        topTransform.SetParent(null, true);
        var particle = topCopy.AddComponent<ObjectParticle>();
        particle.UseBounce = true;
        particle.Life = Random.Range(1.3f, 2);
        particle.AngleSpeed = new Vector3(0, 0, Random.Range(-270f, 270f));
        // Launches upward at 6 plus a random horizontal push, and falls under 9.81 gravity.
        particle.Speed = Vector3.up * 6 + Extensions.RandomXZ(new Vector3(2, 0, 2), -1, 1);
        particle.Gravity = Vector3.down * 9.81f;
        Top.gameObject.SetActive(false);
    }
}
