/*
 * Keeps a grid road as a map from truncated cell address to RoadPoint, and draws that map as one
 * flat quad per cell on the attached mesh. Init or Deserialize fill the map. AutomaticBuild then
 * routes from the nearest stored cell to CurrentPoint, adds the new cells, records them in
 * UnconfirmedPoints and rebuilds the mesh. ConfirmChanges tags every cell and forgets that list,
 * while CancelChanges removes the listed cells instead. ReBuild recomputes each cell's neighbor
 * type first, because that type picks the sprite settings and the UV rotation or flip for its
 * quad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine.Serialization;

namespace Mimenia.SDK.Road
{
  [RequireComponent(typeof(MeshFilter))]
  [RequireComponent(typeof(MeshRenderer))]
  public abstract class RoadBase : MonoBehaviour
  {
    /// <summary>
    /// Keyed by PointAddress, so two points whose coordinates truncate to the same integers share
    /// one entry, and the later AddPoint replaces the earlier one.
    /// </summary>
    public Dictionary<string, RoadPoint> Points = new Dictionary<string, RoadPoint>();

    public RoadPoint CurrentPoint { get; set; }
    /// <summary>
    /// True only while the road edit UI singleton exists and is active and enabled.
    /// </summary>
    public bool EditMode
    {
      get { return UIRoadEditInterface.Instance != null && UIRoadEditInterface.Instance.isActiveAndEnabled; }
    }

    public EntityRoadBuilder RoadBuilder { get; set; }

    private Mesh _mesh;

    public float CellWidth;
    public float CellHeight;

    /// <summary>
    /// Default layout. Deserialize loads it when the saved data has no entry for its key; otherwise
    /// it only restores Type and NotDeleted on matching cells.
    /// </summary>
    public RoadPoint[] InitPoints;

    [SerializeField] public RoadPointSettings[] Settings;

    /// <summary>
    /// Cells added by AutomaticBuild since the last confirm. CancelChanges removes exactly these
    /// from Points, and ConfirmChanges forgets them.
    /// </summary>
    [HideInInspector] public List<RoadPoint> UnconfirmedPoints = new List<RoadPoint>();

    /// <summary>
    /// Replaces the whole map, and each point gets this road as its owner before being keyed. A
    /// null or empty list leaves the road empty.
    /// </summary>
    public virtual void Init(IList<RoadPoint> pPoints)
    {
      Points.Clear();
      if (pPoints != null && pPoints.Count > 0)
      {
        foreach (var roadPoint in pPoints)
        {
          roadPoint.Road = this;
          AddPoint(roadPoint);
        }
      }
    }

    public virtual void Init(Vector2[] pPoints)
    {
      Points.Clear();
      if (pPoints != null && pPoints.Length > 0)
      {
        foreach (var roadPoint in pPoints)
        {
          var point = new RoadPoint(roadPoint, this);
          AddPoint(point);
        }
      }
    }

    public void AddPoint(RoadPoint pPoint)
    {
      if (pPoint != null)
        Points[PointAddress(pPoint.Point)] = pPoint;
    }

    protected void RemovePoint(RoadPoint pPoint)
    {
      if (pPoint != null)
        Points.Remove(PointAddress(pPoint.Point));
    }

    /// <summary>
    /// Collects the straight run through roadPoint: the start first, then the cells walked outward
    /// on one side, then those on the other. It follows the row when a left or right neighbor
    /// exists, otherwise the column. Null or a NotDeleted start gives an empty list. Example: with
    /// CellWidth 1, cells at x = 0, 1, 2, 3 and no vertical neighbors, starting at 2 yields 2, 1,
    /// 0, 3.
    /// </summary>
    public List<RoadPoint> GetLine(RoadPoint roadPoint)
    {
      var result = new List<RoadPoint>();
      if (roadPoint == null || roadPoint.NotDeleted)
        return result;

      result.Add(roadPoint);

      if (HavePoint(roadPoint.Point + Vector2.left * CellWidth) || HavePoint(roadPoint.Point + Vector2.right * CellWidth))
      {
        RoadPoint point;
        point = new RoadPoint(roadPoint.Point + Vector2.left * CellWidth, this);

        // The walk stops at a missing cell, a NotDeleted point, or a cell with a side branch, so
        // branch cells are left out of the run; the stored points are read and collected, as
        // only they carry NotDeleted.
        while (HavePoint(point.Point) && !Points[PointAddress(point.Point)].NotDeleted && !HavePoint(point.Point + Vector2.up * CellHeight) &&
               !HavePoint(point.Point + Vector2.down * CellHeight))
        {
          result.Add(Points[PointAddress(point.Point)]);
          point = new RoadPoint(point.Point + Vector2.left * CellWidth, this);
        }

        point = new RoadPoint(roadPoint.Point + Vector2.right * CellWidth, this);

        while (HavePoint(point.Point) && !Points[PointAddress(point.Point)].NotDeleted && !HavePoint(point.Point + Vector2.up * CellHeight) &&
               !HavePoint(point.Point + Vector2.down * CellHeight))
        {
          result.Add(Points[PointAddress(point.Point)]);
          point = new RoadPoint(point.Point + Vector2.right * CellWidth, this);
        }
      }
      else
      {
        // With no horizontal neighbor the run follows the column, and each walk stops at a cell
        // that has a left or right neighbor.
        RoadPoint point;

        point = new RoadPoint(roadPoint.Point + Vector2.up * CellHeight, this);

        while (HavePoint(point.Point) && !Points[PointAddress(point.Point)].NotDeleted && !HavePoint(point.Point + Vector2.right * CellWidth) &&
               !HavePoint(point.Point + Vector2.left * CellWidth))
        {
          result.Add(Points[PointAddress(point.Point)]);
          point = new RoadPoint(point.Point + Vector2.up * CellHeight, this);
        }

        point = new RoadPoint(roadPoint.Point + Vector2.down * CellHeight, this);

        while (HavePoint(point.Point) && !Points[PointAddress(point.Point)].NotDeleted && !HavePoint(point.Point + Vector2.right * CellWidth) &&
               !HavePoint(point.Point + Vector2.left * CellWidth))
        {
          result.Add(Points[PointAddress(point.Point)]);
          point = new RoadPoint(point.Point + Vector2.down * CellHeight, this);
        }
      }

      return result;
    }

    /// <summary>
    /// Maps the pointer to a nav coordinate and stores the matching cell, or null, as CurrentPoint.
    /// It highlights that cell's run only when GetLine returns a non-empty run.
    /// </summary>
    protected void SelectRoadPart()
    {
      Vector3 point = GameCamera.instance.ScreenPointToNavCoord();
      RoadPoint nowPoint = GetRoadPoint(point);
      CurrentPoint = nowPoint;

      if (nowPoint != null)
      {
        var line = GetLine(nowPoint).ToArray();
        if (line.Length != 0)
          RoadHighlight.instance.HighlightLine(line);
      }
    }

    public abstract IEnumerator Delete();
    public abstract void SetTags(RoadPoint roadPoint);

    protected abstract int GetPrice();
    protected const string DeleteRoadTag = "delete_road";

    protected abstract void CheckCross(RoadPoint roadPoint);
    protected abstract void RefreshFlags();

    /// <summary>
    /// Zero is the tag FindRoadInNodes treats as no road, so this detaches the cell's graph nodes
    /// from it.
    /// </summary>
    protected virtual void DeleteTags(RoadPoint roadPoint)
    {
      List<GraphNode> nodes = roadPoint.GetPointNodes();
      foreach (var node in nodes)
      {
        node.Tag = 0;
      }
    }

    /// <summary>
    /// Waits one frame, then adds each routed cell that is not yet stored, checks it for crossings
    /// and marks it unconfirmed. Afterwards the mesh is rebuilt, the edit UI shows GetPrice and the
    /// flags are refreshed, so the UI singleton must exist by then.
    /// </summary>
    protected virtual IEnumerator AutomaticBuild(List<GraphNode> disabledNodes = null)
    {
      yield return null;

      List<RoadPoint> connectedRoad = GetRoadForPoint();
      if (connectedRoad != null)
        foreach (var road in connectedRoad)
        {
          if (!HavePoint(road.Point))
          {
            AddPoint(road);
            CheckCross(road);
            UnconfirmedPoints.Add(road);
          }
        }

      ReBuild();
      UIRoadEditInterface.Instance.UpdateText(GetPrice());
      RefreshFlags();
    }

    protected abstract void EditModeOn();
    protected abstract void EditModeOff();

    /// <summary>
    /// Truncates each coordinate toward zero and joins the two, e.g. (3.7, -2.2) gives "3_-2".
    /// </summary>
    protected string PointAddress(Vector2 pPoint)
    {
      return ((int) pPoint.x).ToString() + "_" + ((int) pPoint.y).ToString();
    }

    public bool HavePoint(Vector2 pPoint)
    {
      return Points.ContainsKey(PointAddress(pPoint));
    }

    /// <summary>
    /// Builds a throwaway point from the world position and scans every stored cell for an equal
    /// Point, so the cost grows with road size. Returns null when none matches.
    /// </summary>
    protected RoadPoint GetRoadPoint(Vector3 worldPoint)
    {
      var fakeRoadPoint = new RoadPoint(worldPoint, this);

      foreach (RoadPoint point in Points.Values)
      {
        if (point.Point == fakeRoadPoint.Point)
        {
          return point;
        }
      }

      return null;
    }

    /// <summary>
    /// Sets each Type to a neighbor bitmask: 1 right, 2 left, 4 below, 8 above. A cell with only
    /// left and right neighbors gets 3. CrossRailway cells keep their type.
    /// </summary>
    protected virtual void ReCalPointTypes()
    {
      foreach (RoadPoint point in Points.Values)
      {
        if (point.Type == RoadPointType.CrossRailway)
          continue;

        point.Type = RoadPointType.None;

        if (HavePoint(point.Point + new Vector2(CellWidth, 0)))
          point.Type += 1;

        if (HavePoint(point.Point + new Vector2(-CellWidth, 0)))
          point.Type += 2;

        if (HavePoint(point.Point + new Vector2(0, -CellHeight)))
          point.Type += 4;

        if (HavePoint(point.Point + new Vector2(0, CellHeight)))
          point.Type += 8;
      }
    }

    /// <summary>
    /// Returns the first setting whose Type equals the cell's, and falls back to the first entry
    /// when none matches.
    /// </summary>
    private RoadPointSettings GetPointSetting(RoadPointSettings[] Settings, RoadPoint pPoint)
    {
      foreach (var pointSetting in Settings)
      {
        if (pointSetting.Type == pPoint.Type)
          return pointSetting;
      }

      return Settings[0];
    }

    /// <summary>
    /// Bubble sort of all stored cells by ascending distance to currentPoint, which is quadratic in
    /// the cell count.
    /// </summary>
    protected virtual RoadPoint[] GetSortedByDistancePoints(RoadPoint currentPoint)
    {
      RoadPoint[] points = new RoadPoint[Points.Count];
      Points.Values.CopyTo(points, 0);
      for (int i = 0; i < points.Length - 1; i++)
      {
        for (int j = 0; j < points.Length - i - 1; j++)
        {
          if (Vector2.Distance(points[j].Point, currentPoint.Point) >
              Vector2.Distance(points[j + 1].Point, currentPoint.Point))
          {
            RoadPoint other = points[j];
            points[j] = points[j + 1];
            points[j + 1] = other;
          }
        }
      }

      return points;
    }

    public virtual bool HaveNeiberhoods(RoadPoint roadPoint)
    {
      if (HavePoint(roadPoint.Point + new Vector2(CellWidth, 0)) ||
          HavePoint(roadPoint.Point + new Vector2(-CellWidth, 0)) ||
          HavePoint(roadPoint.Point + new Vector2(0, -CellHeight)) ||
          HavePoint(roadPoint.Point + new Vector2(0, CellHeight)))
      {
        return true;
      }

      return false;
    }


    /// <summary>
    /// A cell whose graph nodes contain several tagged nodes is added once per node.
    /// </summary>
    public virtual List<RoadPoint> FindRoadInNodes(List<GraphNode> nodes)
    {
      List<RoadPoint> result = new List<RoadPoint>();
      foreach (var node in nodes)
      {
        if (node.Tag != 0)
        {
          foreach (RoadPoint road in Points.Values)
          {
            if (road.GetPointNodes().Contains(node))
            {
              result.Add(road);
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the cells to add for CurrentPoint: a RoadSearcher path from the nearest stored cell,
    /// without that cell, because it already exists. An empty search result gives CurrentPoint
    /// alone.
    /// </summary>
    protected List<RoadPoint> GetRoadForPoint()
    {
      List<RoadPoint> result = new List<RoadPoint>();
      RoadPoint nearestPoint = null;

      if (CurrentPoint == null)
        return result;

      RoadPoint[] sortedPoints = GetSortedByDistancePoints(CurrentPoint);
      if (sortedPoints == null)
        return result;

      nearestPoint = sortedPoints.First(default(RoadPoint));

      // With no point yet there is nothing to route to, so CurrentPoint is placed alone.
      if (nearestPoint != null)
      {
        RoadSearcher search = new RoadSearcher(this, nearestPoint);
        result = search.FindPath(CurrentPoint);
      }

      if (nearestPoint != null && result.Contains(nearestPoint))
        result.Remove(nearestPoint);

      if (result != null && result.Count == 0)
        result.Add(CurrentPoint);

      return result;
    }

    public virtual void CancelChanges()
    {
      foreach (RoadPoint point in UnconfirmedPoints)
      {
        Points.Remove(PointAddress(point.Point));
      }

      UnconfirmedPoints.Clear();
    }

    /// <summary>
    /// Tags every cell, not only the unconfirmed ones, then empties UnconfirmedPoints so a later
    /// CancelChanges cannot remove them.
    /// </summary>
    public virtual void ConfirmChanges(bool forced = false)
    {
      foreach (var point in Points.Values)
      {
        SetTags(point);
      }

      UnconfirmedPoints.Clear();
      Fences.HouseFenceBuilder.Instance.ReBuild(-1);
    }

    /// <summary>
    /// Regenerates the whole mesh from Points as one quad per cell. For the cell at loop position k
    /// the vertices are 4k to 4k+3, e.g. k = 1 uses vertices 4 to 7 with indices 6, 5, 4, 4, 7, 6.
    /// Passing settings replaces Settings for this build and later ones.
    /// </summary>
    public void ReBuild(bool _autoUpdateTypes = true, RoadPointSettings[] settings = null)
    {
      if (settings != null)
        Settings = settings;

      if (_mesh == null)
      {
        var meshFilter = GetComponent<MeshFilter>();
        meshFilter.sharedMesh = new Mesh();
        _mesh = meshFilter.sharedMesh;
      }

      _mesh.Clear();

      int pointsCount = Points.Count;
      // Types must be current before the loop, because GetPointSetting picks each quad's sprite by
      // Type.
      if (_autoUpdateTypes)
        ReCalPointTypes();

      Vector3[] vertices = new Vector3[pointsCount * 4];
      int[] triangles = new int[pointsCount * 6];
      Vector2[] uvs = new Vector2[pointsCount * 4];

      int verticesIndex = 0;
      int uvsIndex = 0;
      int trianglesIndex = 0;

      foreach (RoadPoint point in Points.Values)
      {
        var settingsForPoint = GetPointSetting(Settings, point);

        var rect = point.GetPointRect();

        triangles[trianglesIndex++] = verticesIndex + 2;
        triangles[trianglesIndex++] = verticesIndex + 1;
        triangles[trianglesIndex++] = verticesIndex + 0;

        triangles[trianglesIndex++] = verticesIndex + 0;
        triangles[trianglesIndex++] = verticesIndex + 3;
        triangles[trianglesIndex++] = verticesIndex + 2;

        // The rect's y becomes world z, so the road lies flat at height zero.
        vertices[verticesIndex++] = new Vector3(rect.xMin, 0, rect.yMin);
        vertices[verticesIndex++] = new Vector3(rect.xMax, 0, rect.yMin);
        vertices[verticesIndex++] = new Vector3(rect.xMax, 0, rect.yMax);
        vertices[verticesIndex++] = new Vector3(rect.xMin, 0, rect.yMax);

        var rectCoordinates = SpriteTools.UVs(settingsForPoint.sprite, Vector2.one * 0.5f);

        Vector2 lt = new Vector2(rectCoordinates.xMin, rectCoordinates.yMin);
        Vector2 rt = new Vector2(rectCoordinates.xMax, rectCoordinates.yMin);
        Vector2 rb = new Vector2(rectCoordinates.xMax, rectCoordinates.yMax);
        Vector2 lb = new Vector2(rectCoordinates.xMin, rectCoordinates.yMax);

        Vector2 tempCoordinates;

        // rotateRight cycles the corner UVs one way and rotateLeft the other way; rotateRight wins
        // if both are set. The flips apply after either rotation.
        if (settingsForPoint.rotateRight)
        {
          tempCoordinates = lt;
          lt = lb;
          lb = rb;
          rb = rt;
          rt = tempCoordinates;
        }
        else if(settingsForPoint.rotateLeft)
        {
          tempCoordinates = lt;
          lt = rt;
          rt = rb;
          rb = lb;
          lb = tempCoordinates;
        }

        if (settingsForPoint.flipX)
        {
          tempCoordinates = lb;
          lb = rb;
          rb = tempCoordinates;
          tempCoordinates = lt;
          lt = rt;
          rt = tempCoordinates;
        }

        if (settingsForPoint.flipY)
        {
          tempCoordinates = lb;
          lb = lt;
          lt = tempCoordinates;
          tempCoordinates = rb;
          rb = rt;
          rt = tempCoordinates;
        }

        uvs[uvsIndex++] = lt;
        uvs[uvsIndex++] = rt;
        uvs[uvsIndex++] = rb;
        uvs[uvsIndex++] = lb;
      }

      _mesh.vertices = vertices;
      _mesh.triangles = triangles;
      _mesh.uv = uvs;
      _mesh.RecalculateNormals();
      _mesh.RecalculateBounds();
    }

    /// <summary>
    /// Each cell becomes [x, y, IsCross, NotDeleted] under key, which is the order Deserialize
    /// reads.
    /// </summary>
    protected JsonObject Serialize(RoadPoint[] points, string key)
    {
      JsonArray array = new JsonArray(points.Length);
      foreach (var point in points)
      {
        JsonArray data = new JsonArray
        {
          point.Point.x,
          point.Point.y,
          point.IsCross,
          point.NotDeleted
        };

        array.Add(data);
      }

      JsonObject serializedObject = new JsonObject();
      serializedObject.Add(key, array);

      return serializedObject;
    }

    /// <summary>
    /// Rebuilds Points from the array under key. Entries with fewer than three values are logged
    /// and skipped, and the fourth value is optional. InitPoints then override Type and NotDeleted
    /// at their addresses. With no array, InitPoints are loaded as they are.
    /// </summary>
    protected virtual void Deserialize(JsonObject _data, string key)
    {
      Points.Clear();
      JsonArray roadData = JSONHelper.Get<JsonArray>(_data, key, null);

      if (roadData != null)
      {
        foreach (JsonArray point in roadData)
        {
          if (point.Count < 3)
          {
            Debug.LogError("Error when deserializting the road. Point doesn't have 3 values: " + point);
            continue;
          }

          float x = point[0].Cast(0f);
          float y = point[1].Cast(0f);
          var roadPoint = new RoadPoint(new Vector2(x, y), this);
          roadPoint.IsCross = point[2].Cast(false);

          if (point.Count > 3)
          {
            roadPoint.NotDeleted = point[3].Cast(false);
          }

          AddPoint(roadPoint);
        }

        foreach (RoadPoint point in InitPoints)
        {
          if (Points.ContainsKey(PointAddress(point.Point)))
          {
            Points[PointAddress(point.Point)].Type = point.Type;
            Points[PointAddress(point.Point)].NotDeleted = point.NotDeleted;
          }
        }
      }
      else
      {
        Init(InitPoints);
      }
    }
  }
}
