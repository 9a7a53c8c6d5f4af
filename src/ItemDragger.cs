/*
 * Shows an item's icon that follows the mouse while the left button is held, then hides itself and
 * reports the release through OnDragEnd. Init starts the OnDrag coroutine, which repositions the
 * icon every frame and calls OnPointerUp once the button is up.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemDragger : MonoBehaviour
{
    protected Canvas myCanvas;

    public System.Action<PointerEventData> OnDragEnd;

    public Item Item { get; set; }
    public bool IsDrag { get; set; } = false;

    protected void Awake()
    {
        transform.SetParent(GUIManager.Instance.GetWindow<UILoadGoods>().transform);
        myCanvas = HUD.instance.myCanvas;
    }

    public void Init(int itemId, PointerEventData pointerEventData)
    {
        Item = new Item(itemId, 1);
        // With no item data the object is deactivated and Init returns, so no drag starts.
        gameObject.SetActive(Item.Data != null);

        if (Item.Data == null)
        {
            return;
        }

        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(myCanvas.transform as RectTransform, Input.mousePosition,
            myCanvas.worldCamera, out pos);
        transform.position = pos;
        Image img = gameObject.GetComponent<Image>();
        img.sprite = Item.Data.icon;
        img.transform.localScale = Vector3.one;

        IsDrag = true;

        StartCoroutine(OnDrag(pointerEventData));
    }

    public virtual IEnumerator OnDrag(PointerEventData eventData)
    {
        while (IsDrag)
        {
            yield return null;

            // Moving to the last sibling draws the icon above its parent's other children.
            transform.SetAsLastSibling();

            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, Input.mousePosition,
                myCanvas.worldCamera, out pos);
            transform.position = myCanvas.transform.TransformPoint(pos);

            if (!Input.GetMouseButton(0))
            {
                OnPointerUp(eventData);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The IsDrag check makes a repeated call do nothing, so OnDragEnd fires once per drag;
        // clearing the flag also ends the coroutine's loop.
        if (IsDrag)
        {
            IsDrag = false;

            this.gameObject.SetActive(false);

            OnDragEnd?.Invoke(eventData);
        }
    }
}
