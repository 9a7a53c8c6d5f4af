using System.Reflection;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The road laid through the game's own road code: routed around a blocked cell, paid, saved and loaded.
	/// </summary>
	[Collection("Engine")]
	public class RoadTests
	{
		private static TheRoad NewRoad()
		{
			var go = new GameObject("Road", typeof(MeshFilter), typeof(MeshRenderer));
			go.SetActive(false);
			go.transform.localPosition = new Vector3(1.5f, 0, 4.5f);
			var road = go.AddComponent<TheRoad>();
			road.CellWidth = road.CellHeight = 3;
			// The road that the map starts with: one cell at the origin.
			road.InitPoints = new[] { new RoadPoint(Vector2.zero, road) };
			road.Settings = new[] { new RoadPointSettings { sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 32, 32), Vector2.one * 0.5f) } };
			road.Flags = new[] { new GameObject("flag").AddComponent<RoadFlag>(), new GameObject("flag").AddComponent<RoadFlag>() };
			road.DeleteButton = new GameObject("delete").AddComponent<BubbleGroup>();
			go.SetActive(true);
			return road;
		}

		[Fact]
		public void ARoadIsLaidAroundABlockedCellPaidSavedAndLoaded()
		{
			Engine.Reset();
			GameStart.Data(false);
			SceneParts.BuildGUI();
			new GameObject("Camera", typeof(Camera)).AddComponent<GameCamera>();
			new GameObject("Areas").AddComponent<AreaManager>();
			new GameObject("Fences").AddComponent<HouseFenceBuilder>();
			Engine.Step(0.02f);
			var player = new GameObject("Player").AddComponent<Player>();
			player.Items.Deserialize(null);
			// The map: 12 x 9 nodes of 1, three by three to a road cell; cells (0..9, -3..3) from the road's origin.
			var astar = new GameObject("A*").AddComponent<AstarPath>();
			astar.astarData.gridGraph = new GridGraph { width = 12, depth = 9, center = new Vector3(6, 0, 4.5f) };
			astar.Scan();

			// The road builder, priced as a house (100 coins a tile).
			var builder = ScriptableObject.CreateInstance<EntityRoadBuilder>();
			builder.Controller = player.Entities;
			typeof(EntityBase).GetField("_mEntityData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(builder, EntityDatabase.instance["house"]);
			int coin = builder.Pack.itemType.id;

			TheRoad road = NewRoad();
			road.RoadBuilder = builder;
			Engine.Run(1f, 0.02f);
			// A house stands on the cell between the road and the new end.
			new RoadPoint(new Vector2(3, 0), road).GetPointNodes()[4].Walkable = false;

			player.Items.AddItem(coin, 500);
			int coins = player.Items.ItemCount(coin);
			road.AddPoint(new RoadPoint(new Vector2(6, 0), road));
			Engine.Step(0.02f);
			Engine.Step(0.02f);

			Assert.Equal(5, road.Points.Count);
			Assert.False(road.HavePoint(new Vector2(3, 0)));
			Assert.True(road.HavePoint(new Vector2(6, 0)));
			Assert.Equal(4, road.UnconfirmedPoints.Count);
			foreach (RoadPoint point in road.Points.Values)
				Assert.Equal(9, point.GetPointNodes().Count);
			Assert.Equal("400", UIRoadEditInterface.Instance.PaymentText.text);

			UIRoadEditInterface.Instance.ConfirmButton.onClick.Invoke();
			Assert.Equal(coins - 400, player.Items.ItemCount(coin));
			Assert.Empty(road.UnconfirmedPoints);
			Assert.Equal(1u, new RoadPoint(new Vector2(6, 0), road).GetPointNodes()[4].Tag);

			JsonObject saved = road.Serialize(player);
			TheRoad loaded = NewRoad();
			loaded.Deserialize(player, JsonObject.FromJson(saved.ToJson()));
			Assert.Equal(5, loaded.Points.Count);
			foreach (string key in road.Points.Keys)
				Assert.True(loaded.Points.ContainsKey(key));
			Engine.Reset();
		}

		[Fact]
		public void AHousesFenceLeavesOutTheCellWhereARoadIsLaid()
		{
			Engine.Reset();
			GameStart.Data(false);
			var fences = new GameObject("Fences").AddComponent<HouseFenceBuilder>();
			var player = new GameObject("Player").AddComponent<Player>();
			var astar = new GameObject("A*").AddComponent<AstarPath>();
			astar.astarData.gridGraph = new GridGraph { width = 12, depth = 9, center = new Vector3(6, 0, 4.5f) };
			astar.Scan();
			// A 3 x 3 house on the nodes x 6.5..8.5, z 3.5..5.5; its fence ring is the 16 nodes around them.
			EntityBase house = EntityBase.Create(EntityDatabase.instance["house"], new Vector3(7.5f, 0, 4.5f), null, player.Entities);
			house.GetData<ComponentMapObjectData>().MapSize = new Vector3(3, 1, 3);
			// The road cell (3, 0) covers the world x 3..6, z 3..6: the ring's three left side nodes.
			TheRoad road = NewRoad();
			road.Init(new[] { new RoadPoint(new Vector2(3, 0), road) });

			fences.ReBuild(-1);

			HouseFence fence = fences.Fences.Find(f => f.HouseId == house.ID);
			Assert.True(fences.FenceExists(house.ID));
			Assert.Equal(13, fence.FenceTiles.Count);
			Assert.DoesNotContain(fence.FenceTiles, t => t.Node.position.x < 6 && t.Node.position.z > 3 && t.Node.position.z < 6);
			Assert.Equal(Direction.Left | Direction.Down, fence.FenceTiles.Find(t => t.Node.position == new Vector3(5.5f, 0, 2.5f)).Direction);
			Assert.Equal(13 * 5, (int)fences.GetFencePrice(house.ID).Count);

			fences.DeleteFence(house.ID);
			Assert.False(fences.FenceExists(house.ID));
			Engine.Reset();
		}
	}
}
