/*
 * Draws one port order box in one of three looks: open (waiting), complete (check mark shown) and
 * done (top faded in, contents hidden). The public done flag outlasts Set calls, so a box marked
 * done stays done when it is set again as not opened. Awake tunes both tweens and wires the button
 * to pass the box's index and the box itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPortOrderItem : GUIItem
{
    [SerializeField]
    Button button;
    [SerializeField]
    Text label;
    [SerializeField]
    Image icon;
    [SerializeField]
    Image box;
    [SerializeField]
    Image top;
    [SerializeField]
    Image list;
    [SerializeField]
    TweenAlpha topAlphaTweener;
    [SerializeField]
    TweenScale checkMarkScaleTweener;

    Action<int, UIPortOrderItem> onClick;

    public bool done;

    void Awake()
    {
        button.onClick.AddListener(() => onClick?.Invoke(index, this));
        checkMarkScaleTweener.duration = 0.2f;
        checkMarkScaleTweener.method = UITweener.Method.BounceIn;
        topAlphaTweener.duration = 0.2f;
    }

    public void Set(bool active, bool opened = false, bool highlighted = false, Sprite icon = null, int amount = 1, System.Action<int, UIPortOrderItem> onClick = null)
    {
        // An inactive box is hidden and keeps all its other settings.
        if (!active)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        label.text = amount.ToString();
        if (opened)
        {
            Complete();
        }
        else
        {
            // A done box returns here, before its sprite and callback are replaced.
            if (done)
            {
                Done();
                return;
            }
            done = false;
            label.enabled = true;
            list.enabled = true;
            this.icon.enabled = true;
            topAlphaTweener.PlayReverse();
            checkMarkScaleTweener.PlayReverse();
        }
        this.icon.sprite = icon;
        this.onClick = onClick;
    }

    /// <summary>
    /// Shows the contents and plays the check mark forward; it leaves the done flag unchanged.
    /// </summary>
    public void Complete()
    {
        label.enabled = true;
        list.enabled = true;
        icon.enabled = true;
        topAlphaTweener.PlayReverse();
        checkMarkScaleTweener.PlayForward();
    }

    /// <summary>
    /// Marks the box done, fades the top in, and hides the label, list and icon.
    /// </summary>
    public void Done()
    {
        this.done = true;
        topAlphaTweener.PlayForward();
        checkMarkScaleTweener.PlayReverse();
        label.enabled = false;
        list.enabled = false;
        icon.enabled = false;
    }

    public void Highlight()
    {

    }
}
