/*
 * Describes one grid cell of a road as an offset from the road's local position. The world-point
 * constructor snaps the point to the nearest cell centre, and the graph nodes under the cell are
 * looked up once and cached. Those nodes decide whether the cell can be built (IsAvailible) and
 * whether two cells overlap (NodesContainPoint).
 */
using Mimenia.SDK.Road;
using Pathfinding;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Road
{
    /// <summary>
    /// Per-type display options: a sprite plus rotation and flip flags.
    /// </summary>
    [Serializable]
    public class RoadPointSettings
    {
        [SerializeField] private string Name;
        public RoadPointType Type;
        public Sprite sprite;
        public bool rotateRight;
        public bool rotateLeft;
        public bool flipX;
        public bool flipY;
    }

    [Serializable]
    public class RoadPoint
    {
        /// <summary>
        /// Offset from the road's local x and z, rounded to one decimal by the world-point
        /// constructor.
        /// </summary>
        public Vector2 Point;
        public bool IsCross;
        public bool NotDeleted;
        public RoadPointType Type = RoadPointType.None;
        /// <summary>
        /// Filled on the first successful GetPointNodes call and reused afterwards, even if Point
        /// changes later.
        /// </summary>
        List<GraphNode> nodes;

        public RoadPoint(Vector3 worldPoint, RoadBase road)
        {
            Road = road;

            Vector2 road_local_pos = Road.transform.localPosition.xz();

            float cellSize = Road.CellWidth;
            Vector2 world_position = worldPoint.xz();

            // An off-grid x is moved k cells from the road origin until within half a cell. With
            // the origin at 0, CellWidth 2 and x 4.7, k steps 0, 1, 2 and stops at 0.7 from 4, so
            // x becomes 4.
            if ((world_position.x - road_local_pos.x) % cellSize != 0)
            {
                int k = 0;
                while (Math.Abs(world_position.x - (road_local_pos.x + k * cellSize)) > Road.CellWidth / 2)
                {
                    if (road_local_pos.x < world_position.x)
                        k += 1;
                    else
                        k -= 1;
                }
                world_position.x = road_local_pos.x + k * cellSize;
            }
            cellSize = Road.CellHeight;
            if ((world_position.y - road_local_pos.y) % cellSize != 0)
            {
                int k = 0;
                while (Math.Abs(world_position.y - (road_local_pos.y + k * cellSize)) > Road.CellHeight / 2)
                {
                    if (road_local_pos.y < world_position.y)
                        k += 1;
                    else
                        k -= 1;
                }
                world_position.y = road_local_pos.y + k * cellSize;
            }

            // Rounding to one decimal absorbs float error, so the same cell gives the same value.
            Point = new Vector2((float)Math.Round(world_position.x - road_local_pos.x, 1),
                (float)Math.Round(world_position.y - road_local_pos.y, 1));
        }

        public RoadPoint(Vector2 point, RoadBase road)
        {
            Road = road;
            Point = point;
        }

        public RoadBase Road { get; set; }

        public Vector2 PointToWorld
        {
            get
            {
                return new Vector2(Road.transform.localPosition.x + Point.x, 
                    Road.transform.localPosition.z + Point.y);
            }
        }

        public Vector3 PointToWorld3D
        {
            get
            {
                return new Vector3(Road.transform.localPosition.x + Point.x,
                    0,
                    Road.transform.localPosition.z + Point.y);
            }
            set
            {
                Point = new Vector2(value.x - Road.transform.localPosition.x, value.z - Road.transform.localPosition.z);
            }
        }

        /// <summary>
        /// Every node under the cell must pass. An untagged node fails if it holds a map object or
        /// has area -1. Any node fails if unwalkable or in a locked area, and area -1 also fails
        /// when the road reports no neighbours. A cell with no nodes passes.
        /// </summary>
        public bool IsAvailible()
        {
            List<GraphNode> pointNodes = GetPointNodes();
            bool result = true;
            foreach (GraphNode graphNode in pointNodes)
            {
                if (graphNode.Tag == 0 && (graphNode.mapObject != null || graphNode.area == -1))
                {
                    result = false;
                    break;
                }
                if (!graphNode.Walkable || (!Road.HaveNeiberhoods(this) && graphNode.area == -1) || !AreaManager.GetUnlocked(graphNode.area))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        public Rect GetPointRect()
        {
            return new Rect(Point.x - (Road.CellWidth / 2), Point.y - Road.CellHeight / 2, Road.CellWidth, Road.CellHeight);
        }

        public Rect GetPointWorldRect()
        {
            return new Rect(PointToWorld.x - (Road.CellWidth / 2), PointToWorld.y - Road.CellHeight / 2, Road.CellWidth, Road.CellHeight);
        }


        /// <summary>
        /// Queries a bounds one cell wide and deep, centred on the cell. A NullReferenceException
        /// yields an empty list that is not cached, so a later call tries again.
        /// </summary>
        public List<GraphNode> GetPointNodes()
        {
            if (nodes != null)
                return nodes;
            try
            {
                GridGraph gridGraph = AstarPath.active.astarData.gridGraph;
                nodes = gridGraph.GetNodesInArea(
                    new Bounds(new Vector3(PointToWorld.x, 0, PointToWorld.y),
                        new Vector3(Road.CellWidth, 1, Road.CellHeight)));
                return nodes;
            }
            catch (NullReferenceException)
            {
                return new List<GraphNode>();
            }    
        }

        /// <summary>
        /// Two cells overlap when they share at least one graph node; either cell having no nodes
        /// gives false.
        /// </summary>
        public bool NodesContainPoint(RoadPoint roadPoint)
        {
            List<GraphNode> roadPointNodes = roadPoint.GetPointNodes();
            List<GraphNode> pointNodes = GetPointNodes();
            if (roadPointNodes.Count == 0 || pointNodes.Count == 0)
                return false;
            foreach (GraphNode graphNode in roadPointNodes)
            {
                if (pointNodes.Contains(graphNode))
                {
                    return true;
                }
            } 
            return false;
        }

        public bool NodesContainPoint(Vector2 point, RoadBase road)
        {
            return NodesContainPoint(new RoadPoint(point, road));
        }
    }
}
