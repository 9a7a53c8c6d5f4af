/*
 * While the road is in edit mode, claims any camera drag not yet claimed and adds a road cell
 * under the pointer each time it moves half a cell width from the last recorded position.
 */
using Mimenia.SDK.Road;
using UnityEngine;

public class RoadFlag : RoadFlagBase
{
  protected override void Drag(ref Transform _draggedObject)
  {
    if (!TheRoad.Instance.EditMode)
      return;

    if (_draggedObject != null)
      return;

    _draggedObject = transform;

    // A zeroed position marks a new drag, so the first call only records the start.
    if (lastMousePosition == Vector3.zero || lastMousePosition == Input.mousePosition)
    {
      lastMousePosition = GameCamera.instance.ScreenPointToNavCoord();
      return;
    }
    else
    {
      float distance = Vector3.Distance(lastMousePosition, GameCamera.instance.ScreenPointToNavCoord(Input.mousePosition));

      // With CellWidth 1, moves under 0.5 are ignored.
      if (distance < TheRoad.Instance.CellWidth / 2)
      {
        return;
      }
    }

    lastMousePosition = GameCamera.instance.ScreenPointToNavCoord();

    RoadPoint point = new RoadPoint(lastMousePosition, TheRoad.Instance);
    TheRoad.Instance.AddPoint(point, false);

    _draggedObject = transform;
  }

  public void MoveToCenter()
  {
    // Places the flag at height 0.6 over the current cell, with PointToWorld.y used as world z.
    transform.position = new Vector3(TheRoad.Instance.CurrentPoint.PointToWorld.x, 0.6f, TheRoad.Instance.CurrentPoint.PointToWorld.y);
  }

  public override void MoveToDefault()
  {
    transform.position = new Vector3(TheRoad.Instance.CurrentPoint.PointToWorld.x, 0.6f, TheRoad.Instance.CurrentPoint.PointToWorld.y) + defaultPosition;
  }
}
