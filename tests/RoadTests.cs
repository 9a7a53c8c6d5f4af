using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Road;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The road laid through the game's own road code: routed around a blocked cell, paid, saved and loaded.
	/// The scene's road runs in cells of 3 from (-12, 0) to (9, 0) of its origin, on the open zone.
	/// </summary>
	[Collection("Engine")]
	public class RoadTests : IDisposable
	{
		public RoadTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void ARoadIsLaidAroundABlockedCellPaidSavedAndLoaded()
		{
			Player player = GameStart.Scene();
			TheRoad road = TheRoad.Instance;
			int coin = road.RoadBuilder.Pack.itemType.id, price = road.RoadBuilder.Pack.price;
			// The town's tree stands on the cell (3, 6): the road from the nearest cell (3, 0) to (3, 9) goes round it.
			player.Items.AddItem(coin, 500);
			int coins = player.Items.ItemCount(coin);
			road.AddPoint(new RoadPoint(new Vector2(3, 9), road));
			Engine.Step(0.02f);
			Engine.Step(0.02f);

			Assert.False(road.HavePoint(new Vector2(3, 6)));
			Assert.True(road.HavePoint(new Vector2(3, 9)));
			Assert.Equal(5, road.UnconfirmedPoints.Count);
			Assert.Equal(13, road.Points.Count);
			foreach (RoadPoint point in road.Points.Values)
				Assert.Equal(9, point.GetPointNodes().Count);
			Assert.Equal((5 * price).ToString(), UIRoadEditInterface.Instance.PaymentText.text);

			UIRoadEditInterface.Instance.ConfirmButton.onClick.Invoke();
			Assert.Equal(coins - 5 * price, player.Items.ItemCount(coin));
			Assert.Empty(road.UnconfirmedPoints);
			Assert.Equal(1u, new RoadPoint(new Vector2(3, 9), road).GetPointNodes()[4].Tag);

			player.Save();
			GameStart.Restart();
			Assert.Equal(13, TheRoad.Instance.Points.Count);
			Assert.True(TheRoad.Instance.HavePoint(new Vector2(3, 9)));
		}

		[Fact]
		public void AHousesFenceLeavesOutTheCellWhereARoadIsLaid()
		{
			Player player = GameStart.Scene();
			HouseFenceBuilder fences = HouseFenceBuilder.Instance;
			// A 2 x 2 house on the nodes x 1.5..2.5, z 1.5..2.5; its fence ring is the 12 nodes around them.
			EntityBase house = EntityBase.Create(EntityDatabase.instance["house"], new Vector3(2, 0, 2), null, player.Entities);
			// The road cell (9, 3) covers the world x 3..6, z 0..3: the ring's three right side nodes.
			TheRoad road = TheRoad.Instance;
			road.AddPoint(new RoadPoint(new Vector2(9, 3), road), false);

			fences.ReBuild(-1);

			HouseFence fence = fences.Fences.Find(f => f.HouseId == house.ID);
			Assert.True(fences.FenceExists(house.ID));
			Assert.Equal(9, fence.FenceTiles.Count);
			Assert.DoesNotContain(fence.FenceTiles, t => t.Node.position.x > 3 && t.Node.position.z > 0 && t.Node.position.z < 3);
			Assert.Equal(9 * 5, (int)fences.GetFencePrice(house.ID).Count);

			fences.DeleteFence(house.ID);
			Assert.False(fences.FenceExists(house.ID));
		}
	}
}
