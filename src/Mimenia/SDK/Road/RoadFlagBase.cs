/*
 * Base for draggable road flags. While enabled it listens to the camera's drag and drag-end
 * events; a drag end zeroes lastMousePosition, which RoadFlag reads as the start of a new drag.
 */
using UnityEngine;

namespace Mimenia.SDK.Road
{
  public abstract class RoadFlagBase : MonoBehaviour
  {
    protected Vector3 lastMousePosition;
    public Vector3 defaultPosition;

    public void OnEnable()
    {
      if (GameCamera.instance != null)
      {
        GameCamera.instance.onTryObjectDrag += Drag;
        GameCamera.instance.onDragEnd += EndDrag;
      }
    }

    public void OnDisable()
    {
      if (GameCamera.instance != null)
      {
        GameCamera.instance.onTryObjectDrag -= Drag;
        GameCamera.instance.onDragEnd -= EndDrag;
      }
    }

    protected abstract void Drag(ref Transform _draggedObject);

    void EndDrag()
    {
      lastMousePosition = Vector3.zero;
    }

    public abstract void MoveToDefault();
  }
}
