using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Модифицированым класс GraphicRaycaster - имеет  такой же функционал, но не реагирует на тапы которые не попали не в
/// один из GraphicElement или не попал в GraphicElement-ы не RaycastTarget.
/// И так же в таком случает в RaycastResult-ы добавит елемент с значением GameCamea.instanse.gameObject.
/// </summary>
public class GraphicRaycasterEx : GraphicRaycaster
{
    /// <summary>
    /// Handlers get the live hit list and may remove entries; emptying it makes the tap go to the
    /// game camera instead.
    /// </summary>
    public static event Action<List<RaycastResult>, PointerEventData> OnRaycast;
    
    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        base.Raycast(eventData, resultAppendList);
        bool isZeroHit = false;

        if (resultAppendList.Count > 0)
        {
            OnRaycast.Execute(resultAppendList, eventData);
            if (resultAppendList.Count == 0)
            {
                isZeroHit = true;
            }
        }

        if (!isZeroHit) return;
        resultAppendList.Clear();
        // Only a list emptied by a handler is replaced, so a raw miss with no hits stays empty.
        resultAppendList.Add(new RaycastResult() { gameObject = GameCamera.instance.gameObject, module = this});
    }
}
