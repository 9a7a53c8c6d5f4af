using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Fences {
    /// <summary>
    /// Lays a fence around each house of the current player: one tile on every grid node of the ring
    /// just outside the house's footprint, except where a road or footpath cell lies. The fence kind is
    /// the database's Fence entity, priced per tile.
    /// </summary>
    public class HouseFenceBuilder : MonoBehaviour {
        public static HouseFenceBuilder Instance;

        [HideInInspector]
        public List<HouseFence> Fences = new List<HouseFence>();

        void Awake() {
            Instance = this;
        }

        public bool FenceExists(ushort houseId) {
            return Fences.Exists(f => f.HouseId == houseId);
        }

        /// <summary>
        /// Lays the fence of one house again; -1 lays every house's fence again.
        /// </summary>
        public void ReBuild(int houseId) {
            GridGraph grid = AstarPath.active != null ? AstarPath.active.astarData.gridGraph : null;
            if (grid == null || grid.nodes == null)
                return;

            // Every fence goes first, so the fence of a house that left the map goes with it.
            while (houseId == -1 && Fences.Count > 0)
                DeleteFence(Fences[0].HouseId);

            foreach (EntityBase house in Player.Current.Entities.GetEntities(EntityCategory.House)) {
                if (houseId != -1 && house.ID != houseId)
                    continue;

                DeleteFence(house.ID);
                HouseFence fence = new HouseFence { HouseId = house.ID, FenceID = EntityDatabase.instance.GetByCategory(EntityCategory.Fence)[0].id };
                Fences.Add(fence);

                // The footprint as the map takes it: a node on its edge belongs to the cell beside it.
                Bounds area = new Bounds(house.ViewObjectPosition, house.GetData<ComponentMapObjectData>().MapSize);
                area.Expand(new Vector3(-0.01f, 0f, -0.01f) * grid.nodeSize);
                Bounds ring = new Bounds(area.center, new Vector3(area.size.x + grid.nodeSize * 2f, 1f, area.size.z + grid.nodeSize * 2f));
                foreach (GraphNode node in grid.GetNodesInArea(ring)) {
                    Vector3 position = node.position;
                    Direction direction = Direction.None;
                    if (position.x > area.max.x) direction |= Direction.Right;
                    else if (position.x < area.min.x) direction |= Direction.Left;
                    if (position.z < area.min.z) direction |= Direction.Down;
                    else if (position.z > area.max.z) direction |= Direction.Up;

                    if (direction == Direction.None || OnRoad(TheRoad.Instance, position) || OnRoad(Road.Path.Instance, position))
                        continue;

                    GameObject go = new GameObject("Fence " + direction);
                    go.transform.SetParent(transform, false);
                    go.transform.position = position;
                    fence.FenceTiles.Add(new FenceTile { Node = node, Direction = direction, GameObject = go, View = go.AddComponent<FenceView>(), Fence = fence });
                }
            }
        }

        /// <summary>
        /// The fence's worth: the fence entity's price for each tile.
        /// </summary>
        public Item GetFencePrice(ushort houseId) {
            HouseFence fence = Fences.Find(f => f.HouseId == houseId);
            Item price = EntityDatabase.instance[fence.FenceID].GetPrice();
            return new Item(price.id, (int)price.Count * fence.FenceTiles.Count);
        }

        public void DeleteFence(ushort houseId) {
            foreach (HouseFence fence in Fences.FindAll(f => f.HouseId == houseId)) {
                foreach (FenceTile tile in fence.FenceTiles)
                    Destroy(tile.GameObject);
                Fences.Remove(fence);
            }
        }

        private static bool OnRoad(RoadBase road, Vector3 position) {
            return road != null && road.HavePoint(new RoadPoint(position, road).Point);
        }
    }
}
