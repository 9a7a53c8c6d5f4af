using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Road;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.GameStart;

namespace Tests
{
	/// <summary>
	/// The road laid through the shop's road builder: routed around a blocked cell by a tap, lengthened by its flag
	/// and by a tap beside the editor, paid, saved and loaded; cancelled or declined, it stays as it was.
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

		/// <summary>
		/// The shop's road builder (the decorations' last cell, _next categories on from the one that the shop
		/// opens on) is chosen: the shop closes and the next tap on open ground at the cell starts the road there.
		/// </summary>
		private static void StartRoad(Vector2 _cell, int _next = 0)
		{
			Click(ShopButton.Instance, "Button");
			for (int i = 0; i < _next; i++)
				Click(ShopWindow.instance.GetComponentInChildren<ShopSubCategoryItem>(), "next");
			Click(ShopWindow.instance.GetComponentsInChildren<ShopItemPrefab>().Last(), "button");
			Assert.False(ShopWindow.instance.IsOpened);
			TapCell(_cell, () => UIRoadEditInterface.Instance.IsOpened);
			Engine.Step(0.02f);
			Engine.Step(0.02f);
		}

		/// <summary>
		/// A tap on the road's cell (at _height above it); a walker that passes under the finger takes it, and the
		/// player taps again.
		/// </summary>
		private static void TapCell(Vector2 _cell, Func<bool> _done, float _height = 0f)
		{
			for (int tap = 0; tap < 3 && !_done(); tap++)
				Tap(new RoadPoint(_cell, TheRoad.Instance).PointToWorld3D + Vector3.up * _height);
			Assert.True(_done());
		}

		/// <summary>
		/// The road's flag is dragged _cells cells up the map, a frame each half cell.
		/// </summary>
		private static void DragFlag(int _cells)
		{
			Vector3 from = TheRoad.Instance.Flags[0].transform.position;
			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(from));
			UnityEngine.Input.SetMouseButton(0, true);
			Engine.Step(0.02f);
			for (int step = 1; step <= 2 * _cells; step++)
			{
				UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(from + new Vector3(0f, 0f, 1.5f * step)));
				Engine.Step(0.02f);
			}
			UnityEngine.Input.SetMouseButton(0, false);
			Engine.Step(0.02f);
		}

		[Fact]
		public void TheShopsRoadBuilderLaysARouteByATapAndByTheFlagPaidSavedAndLoaded()
		{
			Player player = GameStart.Scene();
			TheRoad road = TheRoad.Instance;
			int coin = road.RoadBuilder.Pack.itemType.id, price = road.RoadBuilder.Pack.price;
			player.Items.AddItem(coin, 500);
			int coins = player.Items.ItemCount(coin);
			// The town's tree stands on the cell (3, 6): the road from the nearest cell (3, 0) to (3, 9) goes round it.
			StartRoad(new Vector2(3, 9), 2);
			Assert.False(road.HavePoint(new Vector2(3, 6)));
			Assert.True(road.HavePoint(new Vector2(3, 9)));
			Assert.Equal(5, road.UnconfirmedPoints.Count);
			Assert.Equal(13, road.Points.Count);
			foreach (RoadPoint point in road.Points.Values)
				Assert.Equal(9, point.GetPointNodes().Count);
			Assert.Equal((5 * price).ToString(), UIRoadEditInterface.Instance.PaymentText.text);
			// The flag at (3, 9) dragged two cells on lays (3, 12) and (3, 15); the view stays.
			Vector3 view = GameCamera.instance.transform.position;
			DragFlag(2);
			Assert.Equal(view, GameCamera.instance.transform.position);
			Assert.True(road.HavePoint(new Vector2(3, 15)));
			Assert.Equal(7, road.UnconfirmedPoints.Count);
			Assert.Equal((7 * price).ToString(), UIRoadEditInterface.Instance.PaymentText.text);
			// A tap on the map beside the editor (on its background) lays the route to (-6, 6): 4 tiles more.
			WindowBackground.Instance.OnPointerClick(new PointerEventData(null) { position = Camera.main.WorldToScreenPoint(new RoadPoint(new Vector2(-6, 6), road).PointToWorld3D) });
			Engine.Step(0.02f);
			Engine.Step(0.02f);
			Assert.True(road.HavePoint(new Vector2(-6, 6)));
			Assert.Equal(11, road.UnconfirmedPoints.Count);
			Assert.Equal((11 * price).ToString(), UIRoadEditInterface.Instance.PaymentText.text);

			Click(UIRoadEditInterface.Instance, "ConfirmButton");
			Engine.Step(0.02f);
			Assert.Equal(coins - 11 * price, player.Items.ItemCount(coin));
			Assert.Empty(road.UnconfirmedPoints);
			Assert.False(UIRoadEditInterface.Instance.IsOpened);
			Assert.Equal(1u, new RoadPoint(new Vector2(3, 9), road).GetPointNodes()[4].Tag);

			player.Save();
			GameStart.Restart();
			road = TheRoad.Instance;
			Assert.Equal(19, road.Points.Count);
			Assert.True(road.HavePoint(new Vector2(3, 15)));
			// The stretch (3, 12)-(3, 15) is removed through its bubble, which goes with it.
			TapCell(new Vector2(3, 15), () => road.DeleteButton.gameObject.activeSelf);
			TapCell(new Vector2(3, 15), () => UIConfirmAction.Instance.IsOpened, 2f);
			Click(UIConfirmAction.Instance, "ConfirmButton");
			Engine.Step(0.02f);
			Assert.Equal(17, road.Points.Count);
			Assert.False(road.DeleteButton.gameObject.activeSelf);
		}

		[Fact]
		public void ACancelAndADeclinedShortageLeaveTheRoadAsItWas()
		{
			Player player = GameStart.Scene();
			TheRoad road = TheRoad.Instance;
			int coin = road.RoadBuilder.Pack.itemType.id, price = road.RoadBuilder.Pack.price;
			// A new town has no coins: six tiles' worth are given.
			player.Items.AddItem(coin, 6 * price);
			StartRoad(new Vector2(3, 9), 2);
			Click(UIRoadEditInterface.Instance, "CancelButton");
			Engine.Step(0.02f);
			Assert.Equal(8, road.Points.Count);
			Assert.Empty(road.UnconfirmedPoints);
			Assert.False(UIRoadEditInterface.Instance.IsOpened);

			// After the cancel, the flag's drag lays road, not footpath.
			StartRoad(new Vector2(3, 9));
			DragFlag(2);
			Assert.Equal(7, road.UnconfirmedPoints.Count);
			Assert.Empty(Mimenia.SDK.Road.Path.Instance.Points);
			// Six tiles' coins for seven: the shortage is offered, and declined.
			Click(UIRoadEditInterface.Instance, "ConfirmButton");
			var offer = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			Assert.True(offer.IsOpened);
			Click(offer, "closeButton");
			Engine.Step(0.02f);
			Assert.Equal(8, road.Points.Count);
			Assert.Empty(road.UnconfirmedPoints);
			Assert.False(UIRoadEditInterface.Instance.IsOpened);
			Assert.Equal(6 * price, player.Items.ItemCount(coin));
			Assert.Null(GUIManager.GetOpened(typeof(UIBank)));

			StartRoad(new Vector2(3, 9));
			Assert.Equal((5 * price).ToString(), UIRoadEditInterface.Instance.PaymentText.text);
		}

		[Fact]
		public void ADeletedLineStopsAtAProtectedCellAndTheResetKeepsTheStartCells()
		{
			GameStart.Scene();
			TheRoad road = TheRoad.Instance;
			Mimenia.SDK.Road.Path path = Mimenia.SDK.Road.Path.Instance;
			// The end cell (9, 0) is kept from deletion, and the scene has no footpath.
			road.Points.Values.Single(p => p.Point == new Vector2(9, 0)).NotDeleted = true;
			Mimenia.SDK.Road.Path.Instance = null;
			TapCell(new Vector2(-6, 0), () => road.DeleteButton.gameObject.activeSelf);
			TapCell(new Vector2(-6, 0), () => UIConfirmAction.Instance.IsOpened, 2f);
			Click(UIConfirmAction.Instance, "ConfirmButton");
			Engine.Step(0.02f);
			Assert.Equal(new[] { new Vector2(9, 0) }, road.Points.Values.Select(p => p.Point));

			// The reset to the start cells keeps the tags of the start cell that stayed.
			road.DeleteAll();
			Assert.Equal(8, road.Points.Count);
			Assert.Equal(1u, new RoadPoint(new Vector2(9, 0), road).GetPointNodes()[4].Tag);

			// A footpath cell whose only neighbour lies on a road cell has no footpath neighbour.
			((RoadBase)path).AddPoint(new RoadPoint(new Vector2(-5, -1), path));
			Assert.False(path.HaveNeiberhoods(new RoadPoint(new Vector2(-5, 0), path)));
			((RoadBase)path).AddPoint(new RoadPoint(new Vector2(-5, 0), path));
			Assert.True(path.HaveNeiberhoods(new RoadPoint(new Vector2(-5, 1), path)));
		}

		[Fact]
		public void AWholeRoadDeletedIsLaidAgainFromTheShop()
		{
			GameStart.Scene();
			TheRoad road = TheRoad.Instance;
			TapCell(new Vector2(-6, 0), () => road.DeleteButton.gameObject.activeSelf);
			TapCell(new Vector2(-6, 0), () => UIConfirmAction.Instance.IsOpened, 2f);
			Click(UIConfirmAction.Instance, "ConfirmButton");
			Engine.Step(0.02f);
			Assert.Empty(road.Points);
			// With no cell to route from, the tapped cell is laid alone.
			StartRoad(new Vector2(3, 9), 2);
			Assert.Equal(new[] { new Vector2(3, 9) }, road.UnconfirmedPoints.Select(p => p.Point));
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
