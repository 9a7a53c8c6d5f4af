/*
 * Drives one subcategory UI element. Init sets its icon and stores the callbacks, and the next and
 * prev buttons invoke those callbacks while the component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mimenia.SDK;
using Mimenia.SDK.Entities;

public class ShopSubCategoryItem : MonoBehaviour
{
    [SerializeField]
    private Button next;

    [SerializeField]
    private Button prev;

    [SerializeField]
    private Image image;

    [SerializeField]
    private Image mask;
    
    private Action onClickNext;

    private Action onClickPrev;

    public Button Next => next;

    public Button Prev => prev;

    private void OnEnable()
    {
        next.onClick.AddListener(OnClickNext);
        prev.onClick.AddListener(OnClickPrev);
    }

    private void OnDisable()
    {
        // Clears every listener on both buttons, including any added outside this class.
        next.onClick.RemoveAllListeners();
        prev.onClick.RemoveAllListeners();
    }

    public void Init(Sprite Icon, Action nextClick, Action prevClick)
    {
        image.sprite = Icon;
        // The listeners read these fields only at click time, so Init may run before or after
        // OnEnable.
        onClickNext = nextClick;
        onClickPrev = prevClick;
    }

    public void ElementsActive(bool active)
    {
        gameObject.SetActive(active);
        mask.gameObject.SetActive(active);
    }

    private void OnClickPrev()
    {
        // A click before Init, or one with a null callback, does nothing.
        if (onClickPrev != null)
            onClickPrev();
    }

    private void OnClickNext()
    {
        if (onClickNext != null)
            onClickNext();
    }
}
