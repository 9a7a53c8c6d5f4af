using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Road;
using UnityEngine;
using Xunit;
using static Tests.GameStart;

namespace Tests
{
	/// <summary>
	/// The start's scene: the town that a new player meets, and the next start on the same device.
	/// </summary>
	[Collection("Engine")]
	public class SceneTests : IDisposable
	{
		public SceneTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void ATappedLockedZoneIsBoughtForItsPriceAndStaysOpenAfterTheNextStart()
		{
			Player player = GameStart.Scene(20);
			Area north = AreaManager.instance[1];
			int coins = player.Items.Coins.id;
			player.Items.AddItem(coins, 600);
			// A fence that shows while the zone is closed; its list has an empty slot.
			GameObject fence = new GameObject("Fence");
			fence.SetActive(false);
			fence.AddComponent<AreaBorder>().Dependencies = new[] { north, null };
			fence.SetActive(true);

			Tap(north.Center);
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
			Assert.True(dialog.IsOpened);
			dialog.GetComponentsInChildren<UIDialogButton>().Single().Button.onClick.Invoke();
			Assert.True(north.Unlocked);
			Assert.Equal(100, player.Items.ItemCount(coins));
			Assert.False(fence.activeSelf);

			// The zone beyond it asks for level 2 first: it stays locked and its price is not taken.
			player.Items.AddItem(coins, 900);
			Tap(AreaManager.instance[2].Center);
			dialog.GetComponentsInChildren<UIDialogButton>().Single(b => b.name.StartsWith("buttonConfirmPart")).Button.onClick.Invoke();
			Assert.False(AreaManager.instance[2].Unlocked);
			Assert.Equal(1000, player.Items.ItemCount(coins));

			player.Save();
			GameStart.Restart();
			Assert.True(AreaManager.instance[1].Unlocked);
			Assert.False(AreaManager.instance[2].Unlocked);
		}

		[Fact]
		public void ANewStartShowsTheTownAndTheNextStartLoadsItsSave()
		{
			Player player = GameStart.Scene(20);

			// The default town (with its garbage, coin bush, hall of fame and billboard) stands on the map's grid with its views: each map object holds its nodes and can be tapped.
			var onMap = player.Entities.GetEntities(e => e.GetData<ComponentMapObjectData>() != null && !(e is EntityCitizen));
			Assert.Equal(21, onMap.Count);
			foreach (EntityBase entity in onMap)
			{
				MapObject view = entity.ViewGameObject.GetComponent<MapObject>();
				Assert.NotEmpty(view.Nodes);
				Assert.True(view.GetComponent<BoxCollider>().enabled);
			}
			// Three houses of five people each.
			Assert.Equal(15, player.Population.Value);
			// One zone open, two locked with their prices.
			Assert.Equal(new[] { true, false, false }, AreaManager.instance.AllAreas.Select(a => a.Unlocked));
			Assert.All(AreaManager.instance.AllAreas.Skip(1), a => Assert.NotEmpty(a.Price));
			// The road, priced by the town's road builder.
			Assert.Equal(8, TheRoad.Instance.Points.Count);
			Assert.Same(player.Entities.GetEntity<EntityRoadBuilder>(), TheRoad.Instance.RoadBuilder);

			int coins = player.Items.Coins.id, had = player.Items.ItemCount(coins);
			player.Items.AddItem(coins, 75);
			player.Save();

			player = GameStart.Restart();
			Assert.False(player.IsNewProfile);
			Assert.Equal(had + 75, player.Items.ItemCount(coins));
			Assert.Equal(22, player.Entities.GetEntities(e => !e.IsTemporary).Count);
		}
	}
}
