/*
 * Gives a UI element press and hover feedback by tweening its scale and, when it has an Image, its
 * color. The element shrinks while pressed and grows while hovered, always relative to the scale
 * it had in Awake. On the first press the image switches to the additive sprite mode with a black
 * base color. A release then queues a callback that restores the normal mode and white color once
 * the color tween finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine.UI;
using Mimenia.SDK.Plugins;

public class EnhancedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    [SerializeField] private Vector3 pressed = new Vector3(0.9f, 0.9f, 0.9f);
    [SerializeField] private float duration = 0.1f;
    [SerializeField] private Color hoverColor;
    [SerializeField] private Color pressedColor;
    [SerializeField] private string audioClip;

    /// <summary>
    /// Scale captured in Awake; every target scale is this value multiplied component-wise by hover
    /// or pressed.
    /// </summary>
    Vector3 restScale;
    TweenScale scaleTweener;
    TweenColor colorTweener;
    Image image;
    Image[] images;
    
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnPress(true, eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        OnPress(false, eventData);
    }
    
    /// <summary>
    /// Reuses an existing TweenScale or adds one. The color tweener and the images array are only
    /// set up when an Image is present, so later steps check image or colorTweener before touching
    /// them.
    /// </summary>
    private void Awake()
    {
        scaleTweener = GetComponent<TweenScale>();
        image = GetComponent<Image>();

        restScale = transform.localScale;

        if (!scaleTweener)
        {
            scaleTweener = gameObject.AddComponent<TweenScale>();
        }

        scaleTweener.duration = duration;

        if (!image) return;

        if (!colorTweener)
        {
            colorTweener = gameObject.AddComponent<TweenColor>();
        }

        colorTweener.duration = duration;
        images = new Image[] {GetComponent<Image>()};
    }

    /// <summary>
    /// Snaps back to the rest scale and stops the scale tween, so a button hidden mid-press does
    /// not reappear shrunk.
    /// </summary>
    private void OnDisable()
    {
        if (scaleTweener)
        {
            scaleTweener.value = restScale;
            scaleTweener.enabled = false;
        }
    }

    
	private void OnPress(bool isPressed, PointerEventData eventData)
    {
        // The press counts as hovered only if this object is in the pointer's hovered list; Find
        // returns null when it is absent.
        var isHovered = eventData.hovered.Find(g => g.Equals(gameObject)) != null;

        // Target scale for a rest scale of (1,1,1): pressed gives (0.9,0.9,0.9), released while
        // hovered gives (1.1,1.1,1.1), and released elsewhere gives (1,1,1).
        TweenScale.Begin(gameObject, duration, isPressed ? Vector3.Scale(restScale, pressed) : (isHovered ? Vector3.Scale(restScale, hover) : restScale)).method = UITweener.Method.EaseInOut;

        // A white color marks the normal mode. The switch to additive mode and black therefore
        // happens only once until the release callback turns the color white again.
        if (image && image.color == Color.white)
        {
            GUIManager.ToggleSpriteMode(images, GUIManager.SpriteMode.Additive);
            image.color = Color.black;
        }

        if (isPressed && !string.IsNullOrEmpty(audioClip))
            AudioController.Play(audioClip);

        if (image)
        {
            TweenColor.Begin(gameObject, duration,
                isPressed ? pressedColor : (isHovered ? hoverColor : Color.black));
        }

        if (!colorTweener)
            return;

        // Clearing first keeps only the callback from the latest release, so a press never carries
        // over a pending restore.
        colorTweener.onFinished.Clear();

        if (!isPressed)
        {
            colorTweener.onFinished.Add(new EventDelegate(() =>
            {
                GUIManager.ToggleSpriteMode(images, GUIManager.SpriteMode.Normal);
                image.color = Color.white;
            }));
        }
    }

    public void OnHover(bool isOver, PointerEventData eventData)
    {
        // Ignored while a press is active, so hovering cannot override the pressed scale.
        if (eventData.pointerPress != null) return;
        TweenScale.Begin(gameObject, duration, isOver ? Vector3.Scale(restScale, hover) : restScale).method = UITweener.Method.EaseInOut;
    }
}
