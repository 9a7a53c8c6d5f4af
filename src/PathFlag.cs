/*
 * A drag handle that, while the path is in edit mode, adds one cell at a time as the mouse moves
 * at least half a cell, without running a search.
 */
using Mimenia.SDK.Road;
using UnityEngine;

public class PathFlag : RoadFlagBase
{
    protected override void Drag(ref Transform _draggedObject)
    {
        if (!Mimenia.SDK.Road.Path.Instance.EditMode || _draggedObject != null)
            return;
        
        _draggedObject = transform;

        // The first call only records the mouse position in nav coordinates.
        if (lastMousePosition == Vector3.zero || lastMousePosition == Input.mousePosition)
            lastMousePosition = GameCamera.instance.ScreenPointToNavCoord(Input.mousePosition);
        else
        {
            
            float mouseDist = Vector3.Distance(lastMousePosition, GameCamera.instance.ScreenPointToNavCoord(Input.mousePosition));
            if (Mimenia.SDK.Road.Path.Instance.CellWidth/2 > mouseDist)
                return;
            lastMousePosition = GameCamera.instance.ScreenPointToNavCoord(Input.mousePosition);
            Mimenia.SDK.Road.RoadPoint newPoint = new RoadPoint(lastMousePosition, Mimenia.SDK.Road.Path.Instance);

            // Passing false adds just this cell, with no search.
            Mimenia.SDK.Road.Path.Instance.AddPoint(newPoint, false);

            _draggedObject = transform;
        }
    }

    public override void MoveToDefault()
    {
        // Sits 0.6 above the current point, shifted by defaultPosition.
        transform.position = new Vector3(Mimenia.SDK.Road.Path.Instance.CurrentPoint.PointToWorld.x, 0.6f, Mimenia.SDK.Road.Path.Instance.CurrentPoint.PointToWorld.y) + defaultPosition;
    }
}
