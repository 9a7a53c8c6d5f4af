/*
 * Singleton that draws a fading highlight over one road cell or a straight run of cells. Each show
 * request first starts hiding any visible highlight and waits until the reverse fade has
 * deactivated the sprite. It then sizes and places the sprite and fades it in. currentPoint blocks
 * repeat requests for the cell already shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Road;
using UnityEngine.UI;

public class RoadHighlight : MonoBehaviour
{
  public static RoadHighlight instance;

  [SerializeField]
  private Transform highlight;

  [SerializeField]
  private Image sprite;

  [SerializeField]
  private TweenAlpha alphaTweener;

  private RoadPoint currentPoint;

  private void Awake()
  {
    instance = this;
  }

  void OnDestroy()
  {
    instance = null;
  }

  private void Start()
  {
    alphaTweener.duration = 0.2f;
  }

  delegate void EventHandler();

  /// <summary>
  /// Redraws only for a different cell, and only when its road is in edit mode and the cell reports
  /// itself available.
  /// </summary>
  public void HighlightEnableRoad(RoadPoint goalPoint)
  {
    if (currentPoint == null || currentPoint.Point != goalPoint.Point)
    {
      if (goalPoint.Road.EditMode && goalPoint.IsAvailible())
      {
        ShowHighlight(new Vector3(goalPoint.PointToWorld.x, 0, goalPoint.PointToWorld.y),
          new Vector2(goalPoint.Road.CellWidth, goalPoint.Road.CellHeight));
        currentPoint = goalPoint;
      }
    }
  }

  public void HighlightLine(RoadPoint[] roadPoints)
  {
    if (roadPoints.Length == 0)
      return;

    RoadPoint firstRoadPoint = roadPoints.First(default(RoadPoint));
    RoadBase currentRoad = firstRoadPoint.Road;

    // The run spans CellWidth times the count along x if the first cell has a left or right
    // neighbor, else CellHeight times the count along y.
    Vector2 realSize = currentRoad.HavePoint(firstRoadPoint.Point + Vector2.left * currentRoad.CellWidth) ||
                       currentRoad.HavePoint(firstRoadPoint.Point + Vector2.right * currentRoad.CellWidth)
      ? new Vector2(currentRoad.CellWidth * roadPoints.Length, currentRoad.CellHeight)
      : new Vector2(currentRoad.CellWidth, currentRoad.CellHeight * roadPoints.Length);

    float minX = float.MaxValue;
    float minY = float.MaxValue;

    foreach (RoadPoint point in roadPoints)
    {
      if (point.PointToWorld.x < minX)
      {
        minX = point.PointToWorld.x;
      }

      if (point.PointToWorld.y < minY)
      {
        minY = point.PointToWorld.y;
      }
    }

    // Adds half the extra length to the smallest coordinate, so a three-cell run of width 1 with
    // minX 2 is placed at x = 3, the middle cell's coordinate.
    Vector3 realPosition = new Vector3(minX + (realSize.x - currentRoad.CellWidth) / 2, 0, minY + (realSize.y - currentRoad.CellHeight) / 2);
    ShowHighlight(realPosition, realSize);
  }

  /// <summary>
  /// Hides the delete buttons of both road singletons, skipping any that does not exist.
  /// </summary>
  public void HideDeleteButton()
  {
    if (TheRoad.Instance != null)
    {
      TheRoad.Instance.DeleteButton.gameObject.SetActive(false);
    }

    if (Mimenia.SDK.Road.Path.Instance != null)
    {
      Mimenia.SDK.Road.Path.Instance.DeleteButton.gameObject.SetActive(false);
    }
  }

  void ShowHighlight(Vector3 position, Vector2 size)
  {
    StartCoroutine(ShowRoutine(delegate

    {
      sprite.gameObject.SetActive(true);
      // Cleared so the end of the forward fade does not run the deactivation Hide installed.
      alphaTweener.onFinished = null;
      alphaTweener.PlayForward();
      sprite.rectTransform.sizeDelta = new Vector2(200 * size.x, 200 * size.y);
      highlight.position = new Vector3(position.x, position.y, position.z) + new Vector3(0.1f, 0.1f, 0.1f);
    }));
  }

  IEnumerator ShowRoutine(EventHandler onShow)
  {
    if (sprite.gameObject.activeSelf)
    {
      Hide();
    }

    // Waits until Hide's reverse fade deactivates the sprite before showing it at the new place.
    while (sprite.gameObject.activeSelf)
    {
      yield return null;
    }

    onShow();
  }

  public void Hide()
  {
    // No cell stays highlighted, so the next request for any cell is drawn again.
    currentPoint = null;
    alphaTweener.onFinished = new List<EventDelegate>()
    {
      new EventDelegate(
        delegate
        {
          sprite.gameObject.SetActive(false);
        })
    };
    alphaTweener.PlayReverse();
  }
}
