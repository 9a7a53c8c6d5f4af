/*
 * Lets the player build and remove road cells and keeps the pathfinding graph tags in step with
 * the road. A tap on open ground either starts a road at that cell when AddOnTap is set, or
 * selects a road part and shows a delete bubble behind a confirm dialog. New cells enter edit
 * mode: UIRoadEditInterface shows the price of the unconfirmed cells, confirming charges money,
 * and cancelling restores path points the road had covered. Each cell owns a 3×3 block of graph
 * nodes, tagged 1 for road, 2 for sidewalk, 4 for crossing and 3 for the separate path. Confirmed
 * cells are saved under "roadPoints".
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;

namespace Mimenia.SDK.Road
{
    [ExecuteInEditMode]

    public class TheRoad : RoadBase
    {
        /// <summary>
        /// Set in Awake. The static GetNearestRoad lookups read Points through it, so they need the
        /// component to be awake.
        /// </summary>
        public static TheRoad Instance;
        [HideInInspector]
        public List<RoadPoint> PathInside = new List<RoadPoint>();
        /// <summary>
        /// RefreshFlags reads indexes 0 and 1, so at least two flags must be assigned.
        /// </summary>
        public RoadFlag[] Flags;
        public BubbleGroup DeleteButton;
        /// <summary>
        /// Set when the shop's road builder is chosen: the next tap on open ground starts the road to that cell.
        /// </summary>
        public bool AddOnTap { get; set; }
        /// <summary>
        /// Road cells with exactly one orthogonal road neighbour. A straight run of three cells
        /// gives its two ends, and a lone cell with no neighbours is not included.
        /// </summary>
        public List<RoadPoint> EndPoints
        {
            get
            {
                var endpoints = new List<RoadPoint>();
                foreach (var item in Points.Values)
                {
                    int neighbourCount = 0;
                    if(HavePoint(item.Point + new Vector2(CellWidth, 0)))
                    {
                        neighbourCount++;
                    }
                    if (HavePoint(item.Point + new Vector2(-CellWidth, 0)))
                    {
                        neighbourCount++;
                    }
                    if (HavePoint(item.Point + new Vector2(0, -CellHeight)))
                    {
                        neighbourCount++;
                    }
                    if (HavePoint(item.Point + new Vector2(0, CellHeight)))
                    {
                        neighbourCount++;
                    }
                    if (neighbourCount == 1)
                        endpoints.Add(item);
                }
                return endpoints;
            }
        }

        List<GraphNode> _sidewalkNodes;
        /// <summary>
        /// The list is created on first read, so callers never get null unless null is assigned
        /// through the setter.
        /// </summary>
        public List<GraphNode> SidewalkNodes
        {
            get
            {
                if(_sidewalkNodes==null)
                {
                    _sidewalkNodes = new List<GraphNode>();
                }
                return _sidewalkNodes;
            }
            set { _sidewalkNodes = value; }
        }

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            GameCamera.instance.preClick += new GameCamera.EventHandler(PreClick);
            GameCamera.OnClick += new System.Action<Transform>(MapClick);
            // The same key is used by Serialize and Deserialize below.
            PlayerData.SerializationSubscribe<JsonObject>("roadPoints", Serialize, Deserialize, false);
        }

        /// <summary>
        /// Runs before MapClick and hides the delete bubble unless the click ray hits the bubble's
        /// first button. A click elsewhere therefore dismisses it before MapClick may show it
        /// again.
        /// </summary>
        void PreClick()
        {
            Ray ray = GameCamera.instance.camera.MouseRay();
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, 500, LayersManager.clickable)
                || hit.transform != DeleteButton.bubbles[0].transform)
            {
                DeleteButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Acts only for the current active player when clicks are not restricted, and only when
        /// nothing clickable was hit.
        /// </summary>
        void MapClick(Transform clickedObject)
        {
            if(!Player.Active.IsCurrent())
            {
                return;
            }
            bool clicksAllowed = (GameCamera.GetRestrictions() & GameCamera.Restrictions.Clicks) == 0;
            if (!clicksAllowed)
                return;
            Ray ray = GameCamera.instance.camera.MouseRay();
            RaycastHit hit;
            if ((clickedObject == null) && !Physics.Raycast(ray, out hit, 500, LayersManager.clickable))
            {
                if (AddOnTap)
                {
                    // AddOnTap is cleared before AddPoint, so it applies to one tap only.
                    AddOnTap = false;
                    AddPoint(GameCamera.instance.ScreenPointToNavCoord());
                    return;
                }
                SelectRoadPart();
                // The bubble appears only for selected cells whose NotDeleted flag is false. It is
                // placed at height 2 above the cell's world x and z.
                if (CurrentPoint != null && (!CurrentPoint.NotDeleted))
                {
                    DeleteButton.gameObject.SetActive(true);
                    DeleteButton.transform.position = new Vector3(CurrentPoint.PointToWorld.x,2, CurrentPoint.PointToWorld.y);
                    // Each qualifying click replaces the handler, so only the selected line is
                    // deleted.
                    DeleteButton.bubbles[0].GetComponent<BubbleButton>().onClick = () => {
                        UIConfirmAction.Instance.Init(
                            () => { (this).StartCoroutine(Delete()); DeleteButton.gameObject.SetActive(false); },
                            ()=> { DeleteButton.gameObject.SetActive(false); },
                            DeleteRoadTag);
                        UIConfirmAction.Instance.Open();
                    };
                }
            }
        }

        /// <summary>
        /// Subscribed to WindowBackground only while edit mode is on. It extends the road to a
        /// free, available cell through AutomaticBuild.
        /// </summary>
        public void MapClickEdit(Vector2 worldPoint)
        {
            var point = new RoadPoint(GameCamera.instance.ScreenPointToNavCoord(worldPoint), this);
            if (point.IsAvailible() && (!HavePoint(point.Point)))
            {
                CurrentPoint = point;
                (this).StartCoroutine(AutomaticBuild());
            }
        }

        protected override int GetPrice()
        {
            // For example, 3 unconfirmed cells at a pack price of 50 cost 150.
            return UnconfirmedPoints.Count * RoadBuilder.Pack.price;
        }

        public static Vector3 GetNearestRoadPoint(GraphNode _node)
        {
            return GetNearestRoadPoint((Vector3)_node.position);
        }

        public static Vector3 GetNearestRoadPoint(Vector3 _point)
        {
            var road = GetNearestRoad(_point);
            // Falls back to the input position when the road has no cells.
            return road == null ? _point : road.PointToWorld3D;
        }

        public static RoadPoint GetNearestRoad(GraphNode _node)
        {
            return GetNearestRoad((Vector3)_node.position);
        }

        /// <summary>
        /// Compares positions on the x–z plane using squared distances. On a tie the first cell
        /// found is kept, and null is returned when Points is empty.
        /// </summary>
        public static RoadPoint GetNearestRoad(Vector3 _point)
        {
            var flatPoint = _point.xz();
            RoadPoint road = null;
            float nearestSqrDistance = float.MaxValue;
            foreach (var item in Instance.Points.Values)
            {
                var sqrDistance = (item.PointToWorld - flatPoint).sqrMagnitude;
                if (sqrDistance < nearestSqrDistance)
                {
                    road = item;
                    nearestSqrDistance = sqrDistance;
                }
            }
            return road;
        }

        public void AddPoint(Vector3 worldPoint)
        {
            this.AddPoint(new RoadPoint(worldPoint, this)); 
        }

        /// <summary>
        /// With automatic build, this only sets CurrentPoint and leaves the placing to the
        /// AutomaticBuild coroutine. Otherwise the cell is added at once. CheckCross sets the
        /// crossing flags before ReBuild, and the cell is recorded as unconfirmed so the price
        /// shown includes it. Cells that are unavailable or already present are ignored.
        /// </summary>
        public void AddPoint(RoadPoint roadPoint, bool _automaticBuild = true)
        {
            if (roadPoint.IsAvailible() && (!HavePoint(roadPoint.Point)))
            {
                CurrentPoint = roadPoint;

                if (_automaticBuild)
                {
                    (this).StartCoroutine(AutomaticBuild());
                }
                else
                {
                    base.AddPoint(roadPoint);
                    CheckCross(roadPoint);
                    UnconfirmedPoints.Add(roadPoint);
                    ReBuild();
                    RefreshFlags();
                    UIRoadEditInterface.Instance.UpdateText(GetPrice());
                }
                
                // EditModeOn needs CurrentPoint, which has just been set.
                if (!EditMode)
                {
                    EditModeOn();
                }
            }
        }

        public override IEnumerator Delete()
        {
            // Waits one frame, then removes the whole line that contains CurrentPoint.
            yield return null;
            Delete(GetLine(CurrentPoint));
        }

        /// <summary>
        /// Clears each cell's graph tags as it is removed, then rebuilds the road and the path once
        /// after the loop.
        /// </summary>
        public void Delete(IEnumerable<RoadPoint> roadPoints)
        {
            foreach (var rp in roadPoints)
            {
                RemovePoint(rp);
                DeleteTags(rp);
            }
            ReBuild();
            if (Path.Instance != null)
            {
                Path.Instance.ReBuild();
            }
        }

        /// <summary>
        /// Clears tags on cells that match no init point, then resets the road to InitPoints.
        /// </summary>
        public void DeleteAll()
        {
            // Clears tags only on cells whose grid point matches no init point, then reinitialises
            // the road from InitPoints.
            CurrentPoint = null;
            foreach (var point in Points.Values)
            {
                bool isInit = false;
                foreach (var initPoint in InitPoints)
                {
                    if (initPoint.Point == point.Point)
                    {
                        isInit = true;
                    }
                }
                if (!isInit)
                    DeleteTags(point);
            }
            Init(InitPoints);
            ReBuild();
        }

        /// <summary>
        /// Does nothing without CurrentPoint. Otherwise further background taps extend the road,
        /// and the edit panel's buttons confirm or cancel.
        /// </summary>
        protected override void EditModeOn()
        {
            if (CurrentPoint != null)
            {
				WindowBackground.Instance.MapClick += MapClickEdit;
                UIRoadEditInterface.Instance.Open();
                UIRoadEditInterface.Instance.Init(() => { ConfirmChanges(); }, CancelChanges);
            }
        }

        /// <summary>
        /// Reverses EditModeOn. Clearing PathInside here means that after a confirm, the path
        /// points removed during the edit stay removed.
        /// </summary>
        protected override void EditModeOff()
        {
            UIRoadEditInterface.Instance.Close();
			WindowBackground.Instance.MapClick -= MapClickEdit;
            foreach (var flag in Flags)
            {
                flag.gameObject.SetActive(false);
            }
            PathInside.Clear();
        }

        /// <summary>
        /// When the current cell already has neighbours, one flag is centred and the other hidden.
        /// Otherwise both flags are shown at their default positions.
        /// </summary>
        protected override void RefreshFlags()
        {
            if (CurrentPoint != null)
            {
                if (HaveNeiberhoods(CurrentPoint))
                {
                    Flags[0].MoveToCenter();
                    Flags[0].gameObject.SetActive(true);
                    Flags[1].gameObject.SetActive(false);
                }
                else
                {
                    foreach (var flag in Flags)
                    {
                        flag.gameObject.SetActive(true);
                        flag.MoveToDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Node indexes follow the cell's 3×3 block: 4 is the centre, 1 and 7 face the left and
        /// right neighbours, and 3 and 5 face the lower and upper ones. A path point is queued for
        /// removal if its node is the centre or an edge that faces an existing road neighbour.
        /// Every contained path point, and the road cell itself, is marked as a crossing whether or
        /// not it is removed. All of PathInside, gathered over the edit, is then passed to
        /// Path.Instance.Delete.
        /// </summary>
        protected override void CheckCross(RoadPoint roadPoint)
        {
            if (Path.Instance != null)
            {
                foreach (var p in Path.Instance.Points.Values)
                {
                    if (roadPoint.NodesContainPoint(p))
                    {
                        var nIndex = p.GetPointNodes().First().NodeIndex;
                        if (nIndex == roadPoint.GetPointNodes()[4].NodeIndex)
                        {
                            PathInside.Add(p);
                        }
                        if (HavePoint(roadPoint.Point + new Vector2(-CellWidth, 0)) && nIndex == roadPoint.GetPointNodes()[1].NodeIndex)
                        {
                            PathInside.Add(p);
                        }
                        if (HavePoint(roadPoint.Point + new Vector2(+CellWidth, 0)) && nIndex == roadPoint.GetPointNodes()[7].NodeIndex)
                        {
                            PathInside.Add(p);
                        }
                        if (HavePoint(roadPoint.Point + new Vector2(0, -CellHeight)) && nIndex == roadPoint.GetPointNodes()[3].NodeIndex)
                        {
                            PathInside.Add(p);
                        }
                        if (HavePoint(roadPoint.Point + new Vector2(0, +CellHeight)) && nIndex == roadPoint.GetPointNodes()[5].NodeIndex)
                        {
                            PathInside.Add(p);
                        }
                        p.IsCross = true;
                        roadPoint.IsCross = true;
                    } 
                }
                Path.Instance.Delete(PathInside.ToArray());
            }

        }

        /// <summary>
        /// Builds a neighbour mask (right 1, left 2, down 4, up 8), so a cell with road to its
        /// right and above gets 1 + 8 = 9. CrossRailway cells keep their type. A crossing with only
        /// horizontal or no neighbours becomes CrossLR, one with only vertical neighbours becomes
        /// CrossTB, and other shapes keep their mask type.
        /// </summary>
        protected override void ReCalPointTypes()
        {
            foreach (var item in Points.Values)
            {
                if (item.Type == RoadPointType.CrossRailway)
                    continue;
                item.Type = RoadPointType.None;
                if (HavePoint(item.Point + new Vector2(CellWidth, 0)))
                {
                    item.Type += 1;
                }
                if (HavePoint(item.Point + new Vector2(-CellWidth, 0)))
                {
                    item.Type += 2;
                }
                if (HavePoint(item.Point + new Vector2(0, -CellHeight)))
                {
                    item.Type += 4;
                }
                if (HavePoint(item.Point + new Vector2(0, CellHeight)))
                {
                    item.Type += 8;
                }
                if (item.IsCross)
                {
                    if (item.Type == RoadPointType.LineLR || item.Type == RoadPointType.Left || item.Type == RoadPointType.Right || item.Type == RoadPointType.None)
                    {
                        item.Type = RoadPointType.CrossLR;
                    }
                    if (item.Type == RoadPointType.LineUD || item.Type == RoadPointType.Bottom || item.Type == RoadPointType.Top)
                    {
                        item.Type = RoadPointType.CrossTB;
                    }
                    
                }
            }

        }

        void AddToSidewalk(GraphNode node)
        {
            // Nodes already tagged 3 for the path keep that tag, and the list never holds the same
            // node twice.
            if (node.Tag != 3) node.Tag = 2;
            if (!SidewalkNodes.Contains(node))
            {
                SidewalkNodes.Add(node);
            }
        }

        /// <summary>
        /// Applies only when the cell has all 9 nodes, and the corner nodes 0, 2, 6 and 8 always
        /// become sidewalk. A crossing tags its centre 4 and splits the edge nodes between 4 and 1
        /// by its CrossTB or CrossLR type. Otherwise the centre is road, and each edge is road when
        /// a neighbour lies on that side or sidewalk when none does.
        /// </summary>
        public override void SetTags(RoadPoint pPoint)
        {
            var nodes = pPoint.GetPointNodes();
            if (nodes.Count == 9)
            {
                AddToSidewalk(nodes[0]);
                AddToSidewalk(nodes[2]);
                AddToSidewalk(nodes[6]);
                AddToSidewalk(nodes[8]);
                if (pPoint.IsCross)
                {
                    nodes[4].Tag = 4;
                    if (pPoint.Type == RoadPointType.CrossTB)
                    {
                        nodes[1].Tag = 4;
                        nodes[7].Tag = 4;
                        nodes[3].Tag = 1;
                        nodes[5].Tag = 1;
                    }
                    if (pPoint.Type == RoadPointType.CrossLR)
                    {
                        nodes[1].Tag = 1;
                        nodes[7].Tag = 1;
                        nodes[3].Tag = 4;
                        nodes[5].Tag = 4;
                    }
                    return;

                }
                nodes[4].Tag = 1;
                if (HavePoint(pPoint.Point + new Vector2(-CellWidth, 0)))
                    nodes[1].Tag = 1;
                else
                    AddToSidewalk(nodes[1]);
                if (HavePoint(pPoint.Point + new Vector2(CellWidth, 0)))
                    nodes[7].Tag = 1;
                else
                    AddToSidewalk(nodes[7]);
                if (HavePoint(pPoint.Point + new Vector2(0, -CellHeight)))
                    nodes[3].Tag = 1;
                else
                    AddToSidewalk(nodes[3]);
                if (HavePoint(pPoint.Point + new Vector2(0, CellHeight)))
                    nodes[5].Tag = 1;
                else
                    AddToSidewalk(nodes[5]);
            }
        }

        /// <summary>
        /// Resets every node of the cell to tag 0 and drops it from the sidewalk list. It then
        /// restores tag 3 on the first node of each path point lying in this cell.
        /// </summary>
        protected override void DeleteTags(RoadPoint roadPoint)
        {
            var nodes = roadPoint.GetPointNodes();
            foreach (var node in nodes)
            {
                if (SidewalkNodes.Contains(node))
                {
                    SidewalkNodes.Remove(node);
                }
                node.Tag = 0;
            }
            if (Path.Instance != null)
            {
                foreach (var p in Path.Instance.Points.Values)
                {
                    if (roadPoint.NodesContainPoint(p))
                    {
                        p.GetPointNodes().First().Tag = 3;
                    }
                }
            }
        }

        /// <summary>
        /// Only clears IsCross on crossing cells that no longer contain any path point; it never
        /// sets it. It then rebuilds and reapplies tags to every cell.
        /// </summary>
        public void RefreshCrosses()
        {
            if (Path.Instance != null)
            {
                foreach (var rp in Points.Values)
                {
                    if (rp.IsCross)
                    {
                        bool contain = false;
                        foreach (var p in Path.Instance.Points.Values)
                        {
                            if (rp.NodesContainPoint(p))
                            {
                                contain = true;
                                break;
                            }
                        }
                        rp.IsCross = contain;
                    } 
                }
            }
            ReBuild();
            foreach (var rp in Points.Values)
            {
                SetTags(rp);
            }
        }

        public override void ConfirmChanges(bool forced = false)
        {
            // When forced is set, payment is skipped. TakeMoney is handed a callback that
            // re-enters with forced set, and CancelChanges. While it returns false, nothing is
            // committed here.
            if(forced || RoadBuilder.TakeMoney(UnconfirmedPoints.Count,() => { ConfirmChanges(true);}, CancelChanges))
            {
                base.ConfirmChanges(false);
                EditModeOff();
            }
        }

        public override void CancelChanges()
        {
            // The cast selects RoadBase's AddPoint overload for the path. A re-added point is
            // marked as a crossing again if any road cell still contains it.
            base.CancelChanges();
            foreach (var p in PathInside)
            {
                ((RoadBase)Path.Instance).AddPoint(p);
                foreach (var item in Points.Values)
                {
                    if (item.NodesContainPoint(p))
                    {
                        p.IsCross = true;
                        break;
                    }
                }
            }
            if (Path.Instance != null)
                Path.Instance.ReBuild();
            // PathInside is iterated above, before EditModeOff clears it.
            EditModeOff();
            ReBuild();
        }

        public JsonObject Serialize(Player player)
        {
            // Unconfirmed cells are left out, so an edit that is still open is not saved.
            var points = new List<RoadPoint>(Points.Values);
            foreach (var item in UnconfirmedPoints)
            {
                points.Remove(item);
            }
            return Serialize(points.ToArray(), "roadPoints");
        }

        public void Deserialize(Player player,JsonObject _data)
        {
            // After loading, tags are reapplied and path points inside road cells are flagged as
            // crossings before the path is rebuilt.
            base.Deserialize(_data, "roadPoints");
            ReBuild();
            foreach (var item in Points.Values)
            {
                SetTags(item);
                if (Path.Instance != null)
                {
                    foreach (var p in Path.Instance.Points.Values)
                    {
                        if (item.NodesContainPoint(p))
                        {
                            p.IsCross = true;
                        }
                    }
                }
            }
            DeleteButton.gameObject.SetActive(false);
            if (Path.Instance != null)
            {
                Path.Instance.ReBuild();
            }
        }
    }
}
