/*
 * Finds a route across road grid cells with an A* search. Starting from a given point, it
 * repeatedly expands the queued cell with the smallest sum of distance walked and Manhattan
 * distance to EndPoint. Neighbours are the four cells one CellWidth or CellHeight away that report
 * IsAvailible. Each RoadNode links back through CameFrom, so GetPathForNode can rebuild the route
 * once EndPoint is reached. Road and EndPoint must be set before FindPath runs, because neighbour
 * creation and the distance estimate read them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Road
{
    public class RoadSearcher
    {
        /// <summary>
        /// Search state for one cell: LengthFromStart is the cost walked so far, LengthToEnd is the
        /// Manhattan estimate to EndPoint, and FullLength, their sum, orders the queue.
        /// </summary>
        private class RoadNode
        {
            public RoadPoint RoadPoint { get; set; }
            public float LengthFromStart { get; set; }
            public RoadNode CameFrom { get; set; }
            public float LengthToEnd { get; set; }

            public float FullLength
            {
                get { return LengthFromStart + LengthToEnd; }
            }
        }

        public RoadSearcher(RoadBase road, RoadPoint endPoint)
        {
            Road = road;
            EndPoint = endPoint;
        }

        public RoadBase Road { get; set; }
        public RoadPoint EndPoint { get; set; }


        /// <summary>
        /// Builds candidate nodes for the right, left, down and up cells. Each step adds CellWidth
        /// to the walked length whatever its direction. The estimate is in point units: a cell at
        /// (2,0) with EndPoint at (5,4) gets 3 + 4 = 7.
        /// </summary>
        List<RoadNode> GetNeibours(RoadNode roadNode)
        {
            var neibours = new List<RoadNode>();
            var points = new RoadPoint[4];
            points[0] = new RoadPoint(roadNode.RoadPoint.Point + new Vector2(Road.CellWidth, 0), Road);
            points[1] = new RoadPoint(roadNode.RoadPoint.Point + new Vector2(-Road.CellWidth, 0), Road);
            points[2] = new RoadPoint(roadNode.RoadPoint.Point + new Vector2(0, -Road.CellHeight), Road);
            points[3] = new RoadPoint(roadNode.RoadPoint.Point + new Vector2(0, Road.CellHeight), Road);

            foreach (var point in points)
            {
                if (point.IsAvailible())
                {
                    var node = new RoadNode()
                    {
                        RoadPoint = point,
                        CameFrom = roadNode,
                        LengthFromStart = roadNode.LengthFromStart+Road.CellWidth,
                        LengthToEnd = Math.Abs(EndPoint.Point.x - point.Point.x) + Math.Abs(EndPoint.Point.y - point.Point.y)
                    };
                    neibours.Add(node);
                }
            }


            return neibours;
        }

        /// <summary>
        /// Returns the cells from EndPoint back to startPoint, or an empty list if no route is
        /// found. If startPoint already lies on EndPoint, the result holds only that point.
        /// </summary>
        public List<RoadPoint> FindPath(RoadPoint startPoint)
        {
            var queue = new List<RoadNode>();
            var closed = new List<RoadNode>();
            var firstNode = new RoadNode()
            {
                RoadPoint = startPoint,
                CameFrom = null,
                LengthFromStart = 0,
                LengthToEnd = Math.Abs(startPoint.Point.x - EndPoint.Point.x) + Math.Abs(startPoint.Point.y - EndPoint.Point.y)
            };
            queue.Add(firstNode);
            while (queue.Count > 0)
            {
                // Bubble-sorts the queue by FullLength on every pass so the cheapest node comes
                // first. Only strictly greater values are swapped, so ties keep their order.
                for (int i = 0; i < (queue.Count - 1); i++)
                {
                    for (int j = 0; j < queue.Count - i - 1; j++)
                    {
                        if (queue[j].FullLength > queue[j + 1].FullLength)
                        {
                            var temp = queue[j];
                            queue[j] = queue[j + 1];
                            queue[j + 1] = temp;
                        }
                    }
                }

                var bestNode = queue.First();
                if (bestNode.RoadPoint.Point == EndPoint.Point)
                {
                    return GetPathForNode(bestNode);
                }
                else
                {
                    queue.Remove(bestNode);
                    closed.Add(bestNode);
                    // On the 101st expanded cell the search logs a message and returns an empty
                    // list, even if a route exists.
                    if (closed.Count > 100)
                    {
                        Debug.Log("too long way for me");
                        return new List<RoadPoint>();
                    }
                    // Skips cells that were already expanded, matching them by grid point rather
                    // than by node object.
                    foreach (var neibour in GetNeibours(bestNode))
                    {
                        bool isClosed = false;
                        foreach (var closeNode in closed)
                        {
                            if (closeNode.RoadPoint.Point == neibour.RoadPoint.Point)
                            {
                                isClosed = true;
                                break;
                            }
                        }
                        if (!isClosed)
                        {
                            RoadNode queuedNode = null;
                            // The loop has no break, so if several queued nodes match this cell,
                            // the last one wins.
                            foreach (var item in queue)
                            {
                                if (item.RoadPoint.Point == neibour.RoadPoint.Point)
                                {
                                    queuedNode = item;
                                }
                            }
                            if (queuedNode == null)
                            {
                                queue.Add(neibour);
                            }
                            else
                            {
                                // A shorter route to a cell already in the queue re-parents that
                                // node to bestNode. Its LengthToEnd stays correct because the cell
                                // itself has not changed.
                                if(queuedNode.LengthFromStart>neibour.LengthFromStart)
                                {
                                    queuedNode.CameFrom = bestNode;
                                    queuedNode.LengthFromStart = neibour.LengthFromStart;
                                }
                            }
                        }
                    }
                }

            }
            return new List<RoadPoint>();
        }

        /// <summary>
        /// Follows CameFrom links up to the node that has no parent, so the list runs from the
        /// given node back to the start.
        /// </summary>
        List<RoadPoint> GetPathForNode(RoadNode roadNode)
        {
            var path = new List<RoadPoint>();
            var node = roadNode;
            while (node != null)
            {
                path.Add(node.RoadPoint);
                node = node.CameFrom;
            }
            return path;
        }





    }
}
