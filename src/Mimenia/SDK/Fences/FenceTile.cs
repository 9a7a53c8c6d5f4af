/*
 * Links one pathfinding graph node to its fence direction, scene object, view and owning fence.
 */
using UnityEngine;
using Pathfinding;

namespace Mimenia.SDK.Fences {
    public class FenceTile {
        public GraphNode Node { get; set; }

        public Direction Direction { get; set; }

        public GameObject GameObject { get; set; }

        public FenceView View { get; set; }

        public HouseFence Fence;
    }
}
