using System;
using System.Linq;
using Mimenia.SDK;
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
            GameStart.NewDevice();
            Player player = GameStart.Scene();
            // A walking citizen of the town, stopped as a tutorial stops it to lead it itself.
            TownUnit unit = null;
            EntityCitizen citizen = null;
            GameStart.RunUntil(() => (citizen = player.Entities.GetEntities<EntityCitizen>().FirstOrDefault(c => c.ViewObject != null
                && (unit = c.ViewObject.GetComponent<TownUnit>()).IsMoving && c.ViewObjectWorldPosition.x < -1f)) != null);
            citizen.TutorialMoveBegin();
            // A wall across the map's grid at x = 0.5 with one gap in the last row (z = 11.5).
            GridGraph graph = AstarPath.active.astarData.gridGraph;
            for (int z = 0; z < graph.depth - 1; z++) graph.nodes[z * graph.width + 18].Walkable = false;
            Vector3 from = unit.Trans.position, to = new Vector3(3, 0, from.z);
            unit.Speed = 2f;
            int stops = 0;
            float maxZ = float.MinValue;
            unit.OnStop += u => stops++;
            unit.OnMove += (u, d) => maxZ = stops == 0 ? Mathf.Max(maxZ, u.Trans.position.z) : maxZ;

            Assert.True(unit.Move(to));
            Assert.True(unit.IsMoving);
            GameStart.RunUntil(() => stops > 0, 0.05f);

            Assert.True(Vector3.Distance(to, unit.Trans.position) < 0.01f);
            Assert.False(unit.IsMoving);
            Assert.Equal(1, stops);
            Assert.True(maxZ > 11.4f);

            // With the gap closed the point cannot be reached: the request fails and the unit stays.
            graph.nodes[(graph.depth - 1) * graph.width + 18].Walkable = false;
            Assert.False(unit.Move(from));
            Assert.True(Vector3.Distance(to, unit.Trans.position) < 0.01f);

            // A stop handler that leaves and puts another in its place while it runs: the next stop calls only the new one.
            int once = 0, after = 0;
            Action<Unit> first = null;
            first = u => { once++; unit.OnStop -= first; unit.OnStop += u2 => after++; };
            unit.OnStop += first;
            graph.nodes[(graph.depth - 1) * graph.width + 18].Walkable = true;
            Assert.True(unit.Move(from));
            unit.Stop();
            Assert.True(unit.Move(from));
            unit.Stop();
            Assert.Equal((3, 1, 1), (stops, once, after));

            // With no building reachable the citizen tries each once, then gives them up for a walk round.
            foreach (GridNode node in graph.nodes) node.Walkable = false;
            citizen.TutorialMoveEnd();
            Assert.Null(citizen.Target);
        }

        [Fact]
        public void UnitLooksWithoutIdleStatesStopAndA3DUnitTurnsLevelToAPointBelow()
        {
            Engine.Reset();
            new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
            // Looks whose inspector lists no idle state stop without one.
            var puppet = new GameObject("Puppet");
            puppet.AddComponent<Animator>();
            puppet.AddComponent<UnitAppearance2DPuppetMecanim>().OnStop();
            var spine = new GameObject("Spine");
            spine.AddComponent<SkeletonAnimation>();
            spine.AddComponent<UnitAppearance2DSpine>().OnStop();

            // A 3D unit above the ground turns to the player's point on it without tilting, until it faces it.
            var body = new GameObject("Body");
            body.AddComponent<Animator>();
            body.transform.position = new Vector3(0, 50, 0);
            var look = body.AddComponent<UnitAppearance3D>();
            look.TurnToPlayer();
            for (int frame = 0; frame < 200; frame++) Engine.Step(0.05f);
            Assert.True(Quaternion.Euler(0, 45, 0) == body.transform.rotation);
            Assert.Equal(0f, body.transform.rotation.eulerAngles.x, 2);
        }
    }
}
