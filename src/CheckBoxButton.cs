/*
 * Toggles a checkbox on each pointer click, keeping its checked state only in whether the check
 * image is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CheckBoxButton : MonoBehaviour, IPointerClickHandler
{
    #region Inspector Variables

    [SerializeField] private Image checkImage;

    #endregion

    #region Properties

    /// <summary>
    /// No separate bool is stored; the image's visibility is the state.
    /// </summary>
    public bool Active
    {
        get { return checkImage.enabled; }
        set { checkImage.enabled = value; }
    }

    #endregion

    #region Public Functions

    public void OnPointerClick(PointerEventData data)
    {
        Active = !Active;
    }

    #endregion
}
