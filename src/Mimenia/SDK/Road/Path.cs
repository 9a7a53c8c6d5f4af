/*
 * Keeps a player-built path on a cell grid beside the main road (TheRoad.Instance) and lets the
 * player extend, price, confirm, cancel and delete it. A map click that hits nothing clickable
 * selects a path line and shows a delete bubble for it. In edit mode, each click or flag drag adds
 * a cell. A click runs an A* search from that cell to the nearest path cell or cell around the
 * road, adding every cell on the route. Cells added while editing are held in UnconfirmedPoints.
 * Road cells turned into crossings are held in RoadCrossPoints until ConfirmChanges charges for
 * cells off the road or CancelChanges reverts them. Graph node tags mark path cells, and points
 * are saved under "pathPoints".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK.GUI;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;

namespace Mimenia.SDK.Road
{
    /// <summary>
    /// Класс, описывающий дорогу фиксированной ширины.
    /// </summary>
    [ExecuteInEditMode]
    public class Path : RoadBase
    {
        /// <summary>
        /// Set in Awake, so the last Path to awake is the one PathFlag and PathFragment reach.
        /// </summary>
        public static Path Instance;

        /// <summary>
        /// Shown only in edit mode; RefreshFlags moves only Flags[0], so the array needs at least
        /// one element.
        /// </summary>
        public RoadFlagBase[] Flags;

        /// <summary>
        /// Placed over the selected point by MapClick and hidden by PreClick on any click that
        /// misses its first bubble.
        /// </summary>
        public BubbleGroup DeleteButton;

        /// <summary>
        /// Road cells made into crossings during the current edit; CancelChanges sets their IsCross
        /// back to false, and both confirm and cancel empty the list.
        /// </summary>
        List<RoadPoint> RoadCrossPoints = new List<RoadPoint>();

        #region Init

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            GameCamera.instance.preClick += PreClick;
            GameCamera.OnClick += MapClick;
            // Serialize and Deserialize are registered under the same "pathPoints" key they write
            // and read.
            PlayerData.SerializationSubscribe<JsonObject>("pathPoints", Serialize, Deserialize);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Builds each point's type as a neighbour bitmask: +1 for a path cell one CellWidth along
        /// +x, +2 along -x, +4 one CellHeight along -y, +8 along +y. A point with neighbours on
        /// both x sides gets 1+2=3. Crossing points are then resolved against the road cell whose
        /// nodes they overlap. With no road present, the base rule is used instead.
        /// </summary>
        protected override void ReCalPointTypes()
        {
            if (TheRoad.Instance != null)
            {
                RoadPoint[] points = Points.Values.ToArray();
                for (int i = 0; i < points.Length; i++)
                {
                    // The values are copied once, as the point list can shrink inside the loop
                    // when a crossing is dropped below.
                    RoadPoint rp = points[i];
                    
                    // Reset first so the bitmask is rebuilt from scratch rather than added to an
                    // earlier value.
                    rp.Type = RoadPointType.None;

                    if (HavePoint(rp.Point + new Vector2(CellWidth, 0)))
                        rp.Type += 1;
                    if (HavePoint(rp.Point + new Vector2(-CellWidth, 0)))
                        rp.Type += 2;
                    if (HavePoint(rp.Point + new Vector2(0, -CellHeight)))
                        rp.Type += 4;
                    if (HavePoint(rp.Point + new Vector2(0, CellHeight)))
                        rp.Type += 8;

                    if (rp.IsCross)
                    {
                        foreach (RoadPoint roadCell in TheRoad.Instance.Points.Values)
                        {
                            if (roadCell.NodesContainPoint(rp))
                            {
                                // The position of the crossing's first node within the road cell's
                                // node list picks a side. Indices 0–2, 6–8, 0/3/6 and 2/5/8 are
                                // four edges of a 3×3 block, so the road cell must cover at least
                                // nine nodes.
                                int index = rp.GetPointNodes().First().NodeIndex;

                                List<GraphNode> nodes = roadCell.GetPointNodes();
                                if (roadCell.Type != RoadPointType.CrossLR)
                                {
                                    // A side counts only when the road has no cell beyond it, so
                                    // the path meets the road's outer edge; CrossLR road cells
                                    // skip the two x-side tests.
                                    if ((index == nodes[0].NodeIndex || index == nodes[1].NodeIndex ||
                                        index == nodes[2].NodeIndex) &&
                                        !TheRoad.Instance.HavePoint(roadCell.Point + new Vector2(-TheRoad.Instance.CellWidth, 0)))
                                    {
                                        rp.Type = RoadPointType.CrossRight;
                                        break;
                                    }
                                }
                                if (roadCell.Type != RoadPointType.CrossLR)
                                {
                                    if ((index == nodes[6].NodeIndex || index == nodes[7].NodeIndex ||
                                        index == nodes[8].NodeIndex) &&
                                        !TheRoad.Instance.HavePoint(roadCell.Point + new Vector2(TheRoad.Instance.CellWidth, 0)))
                                    {
                                        rp.Type = RoadPointType.CrossLeft;
                                        break;
                                    }
                                }
                                // CrossTB road cells skip the two y-side tests.
                                if (roadCell.Type != RoadPointType.CrossTB)
                                {
                                    if ((index == nodes[0].NodeIndex || index == nodes[3].NodeIndex ||
                                        index == nodes[6].NodeIndex) &&
                                        !TheRoad.Instance.HavePoint(roadCell.Point + new Vector2(0, -TheRoad.Instance.CellHeight)))
                                    {
                                        rp.Type = RoadPointType.CrossTop;
                                        break;
                                    }
                                }
                                if (roadCell.Type != RoadPointType.CrossTB)
                                {
                                    if ((index == nodes[2].NodeIndex || index == nodes[5].NodeIndex ||
                                        index == nodes[8].NodeIndex) &&
                                        !TheRoad.Instance.HavePoint(roadCell.Point + new Vector2(0, TheRoad.Instance.CellHeight)))
                                    {
                                        rp.Type = RoadPointType.CrossBottom;
                                        break;
                                    }
                                }
                                // No free edge matched, so the point lies inside the road: it is
                                // handed to the road's PathInside, removed from this path, and its
                                // tags cleared; the break stops the search of road cells.
                                TheRoad.Instance.PathInside.Add(rp);
                                Delete(new[] { rp });
                                DeleteTags(rp);
                                break;
                            }
                        }
                    }
                }
            }
            else
                base.ReCalPointTypes();
        }

        /// <summary>
        /// Hooked to WindowBackground.MapClick only while editing; the screen point is snapped to a
        /// cell, and only an available cell not yet on the path starts a search.
        /// </summary>
        public void MapClickEdit(Vector2 worldPoint)
        {
            RoadPoint point = new RoadPoint(GameCamera.instance.ScreenPointToNavCoord(worldPoint), this);
            if (point.IsAvailible() && !HavePoint(point.Point))
            {
                CurrentPoint = point;
                StartCoroutine(AutomaticBuild());
                
            }
        }

        /// <summary>
        /// Hides the delete bubble unless the click's ray, within 500 units on the clickable layer,
        /// hits the bubble's own first button.
        /// </summary>
        void PreClick()
        {
            Ray ray = GameCamera.instance.camera.MouseRay();
            RaycastHit hit;
            
            bool hitClickable = Physics.Raycast(ray, out hit, 500, LayersManager.clickable); 
            
            if (!(hitClickable && hit.transform == DeleteButton.bubbles[0].transform))
            {
                DeleteButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Acts only for the current active player, when click restrictions are off, and only when
        /// the click hit no clickable object.
        /// </summary>
        void MapClick(Transform clickedObject)
        {
            if (!Player.Active.IsCurrent()) return;
            bool clicksAllowed = (GameCamera.GetRestrictions() & GameCamera.Restrictions.Clicks) == GameCamera.Restrictions.None;
            if (!clicksAllowed) return;
            
            Ray ray = GameCamera.instance.camera.MouseRay();
            RaycastHit hit;

            bool hitClickable = Physics.Raycast(ray, out hit, 500, LayersManager.clickable); 
            if (clickedObject == null && !hitClickable)
            {
                SelectRoadPart();
                
                // Points flagged NotDeleted get no delete bubble; the road's own delete button is
                // hidden so only one shows.
                if (CurrentPoint != null && !CurrentPoint.NotDeleted)
                {
                    TheRoad.Instance.DeleteButton.gameObject.SetActive(false);

                    DeleteButton.gameObject.SetActive(true);
                    DeleteButton.transform.position = new Vector3(CurrentPoint.PointToWorld.x, 2, CurrentPoint.PointToWorld.y);
                    // Each selection replaces the handler, so only the selected line is deleted.
                    DeleteButton.bubbles[0].GetComponent<BubbleButton>().onClick = () =>
                    {
                        // On confirm, the Delete coroutine removes the whole line through
                        // CurrentPoint; on cancel, only the bubble is hidden.
                        UIConfirmAction.Instance.Open();
                        UIConfirmAction.Instance.Init(() =>
                        {
                            StartCoroutine(Delete());

                            DeleteButton.gameObject.SetActive(false);
                        }, () =>
                        {
                            DeleteButton.gameObject.SetActive(false);
                        }, DeleteRoadTag);
                    };
                }
            }
        }

        /// <summary>
        /// Waits a frame, then searches from CurrentPoint to the first, nearest, entry of
        /// GetSortedByDistancePoints. Nodes in disabledNodes are made unwalkable for the search and
        /// made walkable again inside the callback, so the route avoids them.
        /// </summary>
        protected override IEnumerator AutomaticBuild(List<GraphNode> disabledNodes = null)
        {            
            yield return null;
            RoadPoint endPoint = GetSortedByDistancePoints(CurrentPoint).First();
            if (disabledNodes != null)
            {
                foreach (GraphNode node in disabledNodes)
                {
                    node.Walkable = false;
                }
            }

            // Reuses an existing Seeker on this object and adds one only when none is present.
            Seeker seeker = gameObject.GetComponent<Seeker>() ?? gameObject.AddComponent<Seeker>();
            seeker.StartPath(CurrentPoint.PointToWorld3D, endPoint.PointToWorld3D, (path) =>
            {
                if (disabledNodes != null)
                {
                    foreach (GraphNode node in disabledNodes)
                    {
                        node.Walkable = true;
                    }
                }
                StartCoroutine(OnAfterPathFind(path));
            });
        }

        /// <summary>
        /// Waits a frame, then turns each waypoint into a snapped cell. Waypoints that fall in the
        /// same cell are added once, thanks to the HavePoint check.
        /// </summary>
        private IEnumerator OnAfterPathFind(Pathfinding.Path path)
        {
            yield return null;
            // In edit mode, an empty route still places the clicked cell itself.
            if (path.vectorPath.Count == 0 && EditMode)
            {
                path.vectorPath.Add(CurrentPoint.PointToWorld3D);
            }
            
            foreach (Vector3 v in path.vectorPath)
            {
                RoadPoint point = new RoadPoint(v, this);
                if (!HavePoint(point.Point) && point.IsAvailible())
                {
                    // A cell whose first node already carries a nonzero tag, such as a road node,
                    // is marked as a crossing.
                    if (point.GetPointNodes().First().Tag != 0)
                    {
                        point.IsCross = true;
                    }
                    base.AddPoint(point);

                    if (EditMode)
                    {
                        CheckCross(point);
                        UnconfirmedPoints.Add(point);
                    }
                }
            }
            if (!EditMode)
            {
                // Outside edit mode, points are committed through the base method. This skips the
                // charge and the crossing bookkeeping of this class's ConfirmChanges.
                base.ConfirmChanges();
            }
            else
            {
                UIRoadEditInterface.Instance.UpdateText(GetPrice());
                RefreshFlags();
            }
            ReBuild();            
        }

        /// <summary>
        /// Charges only for unconfirmed cells that share no node with any road cell. Five new
        /// cells, two of them on the road, cost 3 × RoadBuilder.Pack.price.
        /// </summary>
        protected override int GetPrice()
        {
            int count = 0;
            foreach (RoadPoint roadPoint in UnconfirmedPoints)
            {
                bool havePointInTheRoad = false;
                foreach (RoadPoint anotherRoadPoint in TheRoad.Instance.Points.Values)
                {
                    if (anotherRoadPoint.NodesContainPoint(roadPoint))
                    {
                        havePointInTheRoad = true;
                        break;
                    }
                }
                if (!havePointInTheRoad)
                    count++;
            }
            return count * RoadBuilder.Pack.price;
        }

        /// <summary>
        /// World-point form; it always builds automatically.
        /// </summary>
        public void AddPoint(Vector3 worldPoint)
        {
            AddPoint(new RoadPoint(worldPoint, this));
        }

        /// <summary>
        /// With _automaticBuild false, as in flag dragging, exactly one cell is added and the path
        /// is rebuilt at once. A cell with no graph nodes returns early, before edit mode is
        /// switched on.
        /// </summary>
        public void AddPoint(RoadPoint newPoint, bool _automaticBuild = true)
        {
            if (newPoint.IsAvailible() && !HavePoint(newPoint.Point))
            {
                CurrentPoint = newPoint;
                if (_automaticBuild)
                {
                    StartCoroutine(AutomaticBuild());
                }
                else
                {
                    List<GraphNode> nodes = newPoint.GetPointNodes();
                    if (nodes.Count == 0)
                        return;
                    if (nodes.First().Tag != 0)
                    {
                        newPoint.IsCross = true;
                    }
                    base.AddPoint(newPoint);

                    if (EditMode)
                    {
                        CheckCross(newPoint);
                        UnconfirmedPoints.Add(newPoint);
                    }
                    ReBuild();
                    RefreshFlags();
                    UIRoadEditInterface.Instance.UpdateText(GetPrice());


                }
                // EditModeOn needs CurrentPoint, which was set just above.
                if (!EditMode)
                {
                    EditModeOn();
                }
            }
        }

        /// <summary>
        /// Removes every point first and rebuilds once at the end.
        /// </summary>
        public void Delete(IEnumerable<RoadPoint> points)
        {
            foreach (RoadPoint p in points)
            {
                RemovePoint(p);
            }
            ReBuild();
        }

        /// <summary>
        /// Waits a frame, then removes every point of the line through CurrentPoint. After each
        /// removal, the road re-applies its tags to all its cells, so nodes shared with the road
        /// get the road's tags back after DeleteTags.
        /// </summary>
        public override IEnumerator Delete()
        {
            yield return null;
            foreach (RoadPoint point in GetLine(CurrentPoint))
            {
                RemovePoint(point);
                DeleteTags(point);

                foreach (RoadPoint p in TheRoad.Instance.Points.Values)
                    TheRoad.Instance.SetTags(p);
            }
            
            if (TheRoad.Instance != null)
                TheRoad.Instance.RefreshCrosses();
            ReBuild();
        }

        /// <summary>
        /// Clears the path tags of all points before resetting to InitPoints, so no node keeps tag
        /// 3 after its cell is gone.
        /// </summary>
        public void DeleteAll()
        {            
            CurrentPoint = null;
            foreach (RoadPoint point in Points.Values)
            {
                DeleteTags(point);
            }
            if (TheRoad.Instance != null)
                TheRoad.Instance.RefreshCrosses();
            Init(InitPoints);
            ReBuild();
        }

        #endregion

        #region EditMode        

        /// <summary>
        /// Does nothing without a CurrentPoint. Otherwise it routes further background clicks to
        /// MapClickEdit, opens the edit panel with confirm and cancel, and shows the flags.
        /// </summary>
        protected override void EditModeOn()
        {            
            if(CurrentPoint != null)
            {
                WindowBackground.Instance.MapClick += MapClickEdit;

                UIRoadEditInterface.Instance.Open();
                UIRoadEditInterface.Instance.Init(() => ConfirmChanges(), CancelChanges);

                foreach (RoadFlagBase f in Flags)
                {
                    f.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Undoes EditModeOn: closes the panel, unhooks MapClickEdit and hides every flag.
        /// </summary>
        protected override void EditModeOff()
        {
            UIRoadEditInterface.Instance.Close();
            
            WindowBackground.Instance.MapClick -= MapClickEdit;
            foreach (RoadFlagBase f in Flags)
            {
                f.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// For each road cell overlapping the new point, a straight cell (LineLR or LineUD) not yet
        /// a crossing becomes one and is recorded in RoadCrossPoints so a cancel can undo it. The
        /// road is rebuilt to show the change.
        /// </summary>
        protected override void CheckCross(RoadPoint targetPoint)
        {
            if (TheRoad.Instance != null)
            {
                foreach (RoadPoint rp in TheRoad.Instance.Points.Values)
                {
                    if (rp.NodesContainPoint(targetPoint))
                    {
                        bool havePart = false;
                        foreach (RoadPoint p in TheRoad.Instance.Points.Values)
                        {
                            if (rp.NodesContainPoint(p))
                            {
                                havePart = true;
                                break;
                            }
                        }
                        if (havePart)
                            if (!rp.IsCross)
                                if(rp.Type == RoadPointType.LineLR || rp.Type == RoadPointType.LineUD)
                                {
                                    rp.IsCross = true;
                                    RoadCrossPoints.Add(rp);
                                    TheRoad.Instance.ReBuild();
                                }
                    }
                }
            }
        }

        protected override void RefreshFlags()
        {
            Flags[0].MoveToDefault();
        }

        /// <summary>
        /// Cost is the count of unconfirmed cells that share no node with the road.
        /// RoadBuilder.TakeMoney gets a retry that calls back with forced true and a cancel path. A
        /// forced call skips the charge, and only a taken or forced charge commits.
        /// </summary>
        public override void ConfirmChanges(bool forced=false)
        {
            ReBuild();
            int cost = 0;
            foreach (RoadPoint rp in UnconfirmedPoints)
            {
                cost++;
                foreach (RoadPoint p in TheRoad.Instance.Points.Values)
                {
                    if (p.NodesContainPoint(rp))
                    {
                        cost--;
                        break;
                    }
                }
            }
            if (forced || RoadBuilder.TakeMoney(cost, ()=>ConfirmChanges(true), CancelChanges))
            {
                // The recorded crossings are kept, the list is emptied, the road's crossings
                // refreshed and edit mode left before the base commit.
                foreach (RoadPoint roadPoint in RoadCrossPoints)
                {
                    roadPoint.IsCross = true;
                }
                RoadCrossPoints.Clear();
                if(TheRoad.Instance != null)
                    TheRoad.Instance.RefreshCrosses();
                EditModeOff();
                base.ConfirmChanges();
            }
        }

        /// <summary>
        /// Reverts the crossings set during this edit before the base drops the unconfirmed points,
        /// then leaves edit mode and redraws.
        /// </summary>
        public override void CancelChanges()
        {
            foreach (RoadPoint roadPoint in RoadCrossPoints)
            {
                roadPoint.IsCross = false;
            }
            RoadCrossPoints.Clear();
            if (TheRoad.Instance != null)
                TheRoad.Instance.ReBuild();

            base.CancelChanges();
            EditModeOff();
            ReBuild();
        }

        #endregion

        #region Support Function

        /// <summary>
        /// True when any of the four neighbour cells is a path point that overlaps no road cell;
        /// with no road at all, the result is false.
        /// </summary>
        public override bool HaveNeiberhoods(RoadPoint pathPoint)
        {
            if (TheRoad.Instance == null || TheRoad.Instance.Points == null)
                return false;
            foreach(RoadPoint roadPoint in TheRoad.Instance.Points.Values)
            {
                // Neighbours are looked up by address string; ContainsKey guards the Points
                // indexer.
                string neighbourAddress = PointAddress(pathPoint.Point + new Vector2(CellWidth, 0));
                if (Points.ContainsKey(neighbourAddress) && !TheRoad.Instance.Points.Values.Any(road => road.NodesContainPoint(Points[neighbourAddress])))
                {
                    return true;
                }
                neighbourAddress = PointAddress(pathPoint.Point + new Vector2(-CellWidth, 0));
                if (Points.ContainsKey(neighbourAddress) && !TheRoad.Instance.Points.Values.Any(road => road.NodesContainPoint(Points[neighbourAddress])))
                {
                    return true;
                }
                neighbourAddress = PointAddress(pathPoint.Point + new Vector2(0, -CellHeight));
                if (Points.ContainsKey(neighbourAddress) && !TheRoad.Instance.Points.Values.Any(road => road.NodesContainPoint(Points[neighbourAddress])))
                {
                    return true;
                }
                neighbourAddress = PointAddress(pathPoint.Point + new Vector2(0, CellHeight));
                if (Points.ContainsKey(neighbourAddress) && !TheRoad.Instance.Points.Values.Any(road => road.NodesContainPoint(Points[neighbourAddress])))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Candidates are all path points plus, for each road cell, the 3×3 block of cells centred
        /// on it, so a new route can end beside the road. For a road cell at world x 4 with
        /// CellWidth 2, the x offsets give 2, 4 and 6. A bubble sort then orders them by distance
        /// to currentPoint, nearest first. A null currentPoint gives an empty array.
        /// </summary>
        protected override RoadPoint[] GetSortedByDistancePoints(RoadPoint currentPoint)
        {
            if (currentPoint == null)
                return new RoadPoint[0];
            
            List<RoadPoint> candidates = new List<RoadPoint>();
            candidates.AddRange(Points.Values);
            if (TheRoad.Instance != null && TheRoad.Instance.Points != null)
            {
                foreach (RoadPoint roadPoint in TheRoad.Instance.Points.Values)
                {
                    for (float x = -CellWidth; x <= CellWidth; x += CellWidth)
                    {
                        for (float y = -CellHeight; y <= CellHeight; y += CellHeight)
                        {
                            Vector3 worldPoint = new Vector3(roadPoint.PointToWorld.x + x, 0,
                                roadPoint.PointToWorld.y + y);
                            // Built from a world point, so each candidate is snapped to this
                            // path's grid.
                            candidates.Add(new RoadPoint(worldPoint, this));
                        }
                    }
                }
            }

            for (int i = 0; i < candidates.Count - 1; i++)
            {
                for (int j = 0; j < candidates.Count - i - 1; j++)
                {
                    if (Vector2.Distance(candidates[j].Point, currentPoint.Point) >
                        Vector2.Distance(candidates[j + 1].Point, currentPoint.Point))
                    {
                        RoadPoint swapped = candidates[j];
                        candidates[j] = candidates[j + 1];
                        candidates[j + 1] = swapped;
                    }
                }
            }
            return candidates.ToArray();
        }

        #endregion

        #region Tags
        
        /// <summary>
        /// Tags only a cell covering exactly one node. A node tagged 2 keeps its tag; any other
        /// becomes 3, the value DeleteTags later clears.
        /// </summary>
        public override void SetTags(RoadPoint pPoint)
        {
            List<GraphNode> nodes = pPoint.GetPointNodes();
            if (nodes.Count == 1)
            {
                if (nodes[0].Tag != 2)
                    nodes[0].Tag = 3;
            }
        }

        /// <summary>
        /// Clears only tag 3, so other tags, such as the road's, stay on shared nodes.
        /// </summary>
        protected override void DeleteTags(RoadPoint roadPoint)
        {            
            List<GraphNode> nodes = roadPoint.GetPointNodes();
            foreach (GraphNode graphNode in nodes)
            {
                if (graphNode.Tag == 3)
                {
                    graphNode.Tag = 0;
                }
            }
        }

        #endregion


        /// <summary>
        /// Waits a frame, then removes path cells on nodes the new building will cover and tries to
        /// start a route at its entrance.
        /// </summary>
        public IEnumerator BuildPathForHouse(List<GraphNode> disabledNodes, Vector3 entrance)
        {
            yield return null;
            // Удалить из старого пути узлы, которые закрываются новым зданием
            Delete(FindRoadInNodes(disabledNodes));
            // сделать попытку построить по входу
            RoadPoint newPoint = new RoadPoint(entrance, this);
            // если не получается, то решить от любого проходимого узла
            if (!newPoint.IsAvailible())
            {
                // The fallback takes the first walkable node among disabledNodes; if none is
                // walkable, the entrance cell is kept.
                foreach (GraphNode graphNode in disabledNodes)
                {
                    if (graphNode.Walkable)
                    {
                        newPoint = new RoadPoint((Vector3)graphNode.position, this);
                        break;
                    }
                }
            }
            // A cell already on the path starts no search; otherwise the search also avoids
            // disabledNodes.
            if (!HavePoint(newPoint.Point))
            {
                CurrentPoint = newPoint;
                
                StartCoroutine(AutomaticBuild(disabledNodes));
            }
        }

        #region Saving

        /// <summary>
        /// Unconfirmed points are left out, so an edit in progress is not saved.
        /// </summary>
        public JsonObject Serialize(Player player)
        {
            List<RoadPoint> points = Points.Values.ToList();
            foreach (RoadPoint roadPoint in UnconfirmedPoints)
            {
                points.Remove(roadPoint);
            }
            return Serialize(points.ToArray(), "pathPoints");
        }

        /// <summary>
        /// After loading, tags are re-applied to every point's nodes, and the delete bubble is
        /// hidden.
        /// </summary>
        public void Deserialize(Player player, JsonObject _data)
        {
            Deserialize(_data, "pathPoints");
            foreach (RoadPoint point in Points.Values)
            {
                SetTags(point);
            }
            DeleteButton.gameObject.SetActive(false);
            ReBuild();
        }

        #endregion
    }
}
