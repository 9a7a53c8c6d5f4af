using Pathfinding;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class UnitTests
    {
        [Fact]
        public void ATownUnitWalksRoundAWallToItsPointAndStops()
        {
            Engine.Reset();
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var astar = new GameObject("A*").AddComponent<AstarPath>();
            astar.astarData.gridGraph = new GridGraph { width = 10, depth = 10 };
            astar.Scan();
            // A wall across x = 0.5 with one gap in the last row (z = 4.5).
            GridGraph graph = astar.astarData.gridGraph;
            for (int z = 0; z < 9; z++) graph.nodes[z * 10 + 5].Walkable = false;

            var go = new GameObject("Citizen");
            go.AddComponent<Animator>();
            go.AddComponent<UnitAppearance2D>();
            var unit = go.AddComponent<TownUnit>();
            unit.InitManual();
            unit.Speed = 2f;
            unit.Trans.position = new Vector3(-3, 0, -3);
            int stops = 0;
            float maxZ = float.MinValue;
            unit.OnStop += u => stops++;
            unit.OnMove += (u, d) => maxZ = Mathf.Max(maxZ, u.Trans.position.z);

            Assert.True(unit.Move(new Vector3(3, 0, -3)));
            Assert.True(unit.IsMoving);
            Engine.Run(30f, 0.05f);

            Assert.Equal(new Vector3(3, 0, -3), unit.Trans.position);
            Assert.False(unit.IsMoving);
            Assert.Equal(1, stops);
            Assert.True(maxZ > 4.4f);

            // With the gap closed the point cannot be reached: the request fails and the unit stays.
            graph.nodes[9 * 10 + 5].Walkable = false;
            Assert.False(unit.Move(new Vector3(-3, 0, -3)));
            Assert.Equal(new Vector3(3, 0, -3), unit.Trans.position);
        }
    }
}
