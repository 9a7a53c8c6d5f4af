/*
 * Shows a 0–1 fill by resizing a RectTransform rather than by an Image fill. Two frames after
 * enable it records the rect size and which axes are anchor-stretched, then reapplies the stored
 * value; writes before that are only stored. SetAnimated stops any running animation and starts an
 * eased coroutine that writes value each frame.
 */
using System.Collections;
using UnityEngine;

public class MainSlider : MonoBehaviour
{
    #region Inspector Variables

    public RectTransform Image;

    #endregion

    #region Fields

    private bool isInitialized;
    private float width, height;

    private float fillAmount;

    private bool isStretchedX, isStretchedY;

    #endregion

    #region Unity Functions

    private IEnumerator Init()
    {
        yield return null;
        yield return null;
        width = Image.rect.width;
        height = Image.rect.height;

        isStretchedX = Image.anchorMin.x != Image.anchorMax.x;
        isStretchedY = Image.anchorMin.y != Image.anchorMax.y;

        isInitialized = true;

        // Applies any value set during the wait, now that the sizes are known.
        value = fillAmount;
    }

    private void OnEnable()
    {
        if (!isInitialized)
        {
            StartCoroutine(Init());
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Sets slider value
    /// </summary>
    public float value
    {
        set
        {
            fillAmount = Mathf.Clamp01(value);

            if (!isInitialized)
            {
                return;
            }

            // A stretched axis treats sizeDelta as an offset from the anchored size: with width
            // 200 and fill 0.25, stretched gives -150 and unstretched gives 50; a stretched height
            // stays 0.
            Image.sizeDelta = new Vector2(isStretchedX ? width * (fillAmount - 1) : width * fillAmount, isStretchedY ? 0 : height);
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Sets slider value with animation
    /// </summary>
    /// <param name="_value">Slider value</param>
    /// <param name="_time">Animation duration</param>
    /// <param name="_easeFunction">Animation ease function, by default linear</param>
    public void SetAnimated(float _value, float _time, Easing.EaseFunction _easeFunction = null)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        routine = this.StartCoroutineSafe(AnimEnum(_value, _time, _easeFunction ?? Easing.linear));
        // If no coroutine was started, the target is applied at once.
        if (routine == null)
        {
            value = _value;
        }
    }

    #endregion

    #region Private Functions

    private Coroutine routine;
    private IEnumerator AnimEnum(float _value, float _time, Easing.EaseFunction _easeFunction)
    {
        float _t = 0F;
        // With _time 0 the step is infinite, so the loop runs once and then sets the final value.
        float _step = 1F / _time;
        float _startValue = fillAmount;

        while (_t < 1F)
        {
            value = _easeFunction(_startValue, _value, _t);
            _t += Time.deltaTime * _step;
            yield return null;
        }
        value = _value;

        routine = null;
    }

    #endregion
}
