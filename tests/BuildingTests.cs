/*
 * Drives the start program's scene the way a player would and checks the buildings' results. Each
 * helper turns a world point into a screen point through the active camera, sets the mouse there,
 * and advances the engine in fixed steps. Buy, PutDown and LongPress are built on Press, and each
 * test chains them to buy, place, move, sell or store a building. Restart copies the saved profile
 * across an engine reset so the same player loads again. The constructor resets the engine, the
 * device and the remembered population before every test, and Dispose resets the engine after it.
 */
using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.GameStart;

namespace Tests
{
	/// <summary>
	/// Buildings from the start program's scene: the shop, buying and placing, moving, selling, storage and
	/// the population that houses bring.
	/// </summary>
	[Collection("Engine")]
	public class BuildingTests : IDisposable
	{
		public BuildingTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
			GameStart.ForgetPopulation();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		/// <summary>
		/// With the default step, 50 calls advance the clock by 1 s; tests pass 1f to jump whole
		/// seconds, so Frames(11, 1f) moves 11 s ahead in 11 steps.
		/// </summary>
		private static void Frames(int _count, float _frame = 0.02f)
		{
			for (int i = 0; i < _count; i++)
				Engine.Step(_frame);
		}

		/// <summary>
		/// The pointer presses where it shows the point of the map, is held for _seconds, and moves to
		/// the point _to before it lets go.
		/// </summary>
		private static void Press(Vector3 _at, float _seconds = 0.1f, Vector3? _to = null)
		{
			var camera = GameCamera.CameraActive;
			UnityEngine.Input.SetMousePosition(camera.WorldToScreenPoint(_at));
			UnityEngine.Input.SetMouseButton(0, true);
			// The hold is rounded up to whole 0.02 s steps, so a 1 s press is held for at least 50
			// steps.
			Frames(Mathf.CeilToInt(_seconds / 0.02f));
			// The move to _to happens while the button is still down, and the 3 steps give the
			// drag time to follow before the release.
			if (_to != null)
			{
				UnityEngine.Input.SetMousePosition(camera.WorldToScreenPoint(_to.Value));
				Frames(3);
			}
			UnityEngine.Input.SetMouseButton(0, false);
			// Two more steps let the release take effect before the caller reads any state.
			Frames(2);
		}

		/// <summary>
		/// A long press on the building at _at starts its drag; a walker that passes or stands under the finger takes the press,
		/// and the player presses again.
		/// </summary>
		private static void LongPress(Vector3 _at)
		{
			// Each try holds for 1 s, and the loop ends as soon as the map is in drag mode; after
			// 10 failed tries it gives up, and the caller's next assert or click shows the
			// failure.
			for (int press = 0; press < 10 && Map.instance.currentMode != Map.MapControlMode.Drag; press++)
				Press(_at, 1f);
		}

		/// <summary>
		/// The building that is placed (or moved) is put down at _to with the drag panel's button.
		/// </summary>
		private static void PutDown(Vector3 _to)
		{
			// The press starts 3 units along z from the target and slides onto it, so the building
			// is dragged to _to rather than tapped there; the confirm button then ends the drag.
			Press(_to + new Vector3(0f, 0f, 3f), 0.1f, _to);
			Click(HUD.instance, "dragPanel/confirmDragButton");
		}

		/// <summary>
		/// Taps the shop button, goes on _next categories with the tile's button and taps the cell at _cell.
		/// </summary>
		private static void Buy(int _next, int _cell = 0)
		{
			Click(ShopButton.Instance, "Button");
			var shop = ShopWindow.instance;
			Assert.True(shop.IsOpened);
			for (int i = 0; i < _next; i++)
				Click(shop.GetComponentInChildren<ShopSubCategoryItem>(), "next");
			// _cell indexes the shop cells of the category reached after _next pages, so a cell
			// past the end throws.
			Click(shop.GetComponentsInChildren<ShopItemPrefab>()[_cell], "button");
		}

		[Fact]
		public void ABuildingAboveThePlayersLevelIsNotSold()
		{
			var player = GameStart.Scene();
			// The scene gives the player no coins, so the count equals what the test adds; 1000
			// still there afterwards shows nothing was charged.
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 1000);
			// The mill, beside the farm, wants level 2.
			Buy(1, 1);
			Assert.True(ShopWindow.instance.IsOpened);
			Assert.Equal("Level 2 needed", SoaringText.instance.GetComponentInChildren<Text>().text);
			Assert.Null(player.Entities.GetEntity<EntityBuilder>());
			Assert.Equal(1000, (int)player.Items.Coins.Count);
		}

		[Fact]
		public void AHouseAndAFarmAreBoughtPutDownAndBuilt()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 150);
			int experience = (int)player.Items.Experience.Count;
			Buy(0);
			Frames(2);
			PutDown(new Vector3(-10f, 0f, 8f));
			// 150 added minus the house's 100 leaves 50, and the farm then takes the last 50.
			Assert.Equal(50, (int)player.Items.Coins.Count);
			var site = player.Entities.GetEntity<EntityBuilder>();
			Assert.Equal(new Vector3(-10f, 0f, 8f), site.ViewObjectPosition);

			Buy(1);
			Frames(2);
			PutDown(new Vector3(-0.5f, 0f, 6.5f));
			Assert.Equal(0, (int)player.Items.Coins.Count);
			Assert.Equal(2, player.Entities.GetEntities<EntityBuilder>().Count);

			// The farm takes 10 s, the house 30 s.
			Frames(11, 1f);
			// After 11 s only the farm's 10 s build is done, so one site, the house's, is left; 20
			// s more passes the house's 30 s.
			Assert.Single(player.Entities.GetEntities<EntityBuilder>());
			Frames(20, 1f);
			Assert.Empty(player.Entities.GetEntities<EntityBuilder>());
			Assert.Equal(new Vector3(-10f, 0f, 8f), player.Entities.GetEntities(EntityDatabase.instance[1]).Last().ViewObjectPosition);
			Assert.Equal(new Vector3(-0.5f, 0f, 6.5f), player.Entities.GetEntities(EntityDatabase.instance[2]).Last().ViewObjectPosition);
			// The house gives 10 experience (see ASiteSavedWhileItBuildsGoesOnAfterALoad) and the
			// farm 5, so 10 + 5 = 15.
			Assert.Equal(experience + 15, (int)player.Items.Experience.Count);
		}

		/// <summary>
		/// A house bought, put down at _at and built.
		/// </summary>
		private static EntityBase BuildHouse(Player _player, Vector3 _at)
		{
			// 100 coins is the house's price, and 31 s outlasts its 30 s build, so the site has
			// turned into a house before it is looked up.
			_player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 100);
			Buy(0);
			Frames(2);
			PutDown(_at);
			Frames(31, 1f);
			return _player.Entities.GetEntities(EntityDatabase.instance[1]).Last();
		}

		/// <summary>
		/// Saves, and starts the game again on this device.
		/// </summary>
		private static Player Restart(Player _player)
		{
			_player.Save(true);
			// The profile string is read before Engine.Reset and written back after NewProcess, so
			// the new scene loads this player and not a blank one.
			string saved = PlayerPrefs.GetString("data_0");
			Engine.Reset();
			GameStart.NewProcess();
			GameStart.ForgetPopulation();
			PlayerPrefs.SetString("data_0", saved);
			return GameStart.Scene();
		}

		[Fact]
		public void AHouseBringsItsPopulationWhichTheMainInterfaceShows()
		{
			var player = GameStart.Scene();
			int population = player.Population.Value;
			var label = HUD.instance.GetComponentInChildren<ResourceIndicator>().GetComponentInChildren<Text>();
			// The label shows population over the cap of 100; with 10 people it reads "10/100",
			// and "15/100" once a house adds its 5.
			Assert.Equal(population + "/100", label.text);
			BuildHouse(player, new Vector3(-10f, 0f, 8f));
			Assert.Equal(population + 5, player.Population.Value);
			Assert.Equal(population + 5 + "/100", label.text);

			player = Restart(player);
			Assert.Equal(population + 5, player.Population.Value);
			// The HUD is looked up again because Restart builds a new scene, and the old label
			// belongs to the previous one.
			Assert.Equal(population + 5 + "/100", HUD.instance.GetComponentInChildren<ResourceIndicator>().GetComponentInChildren<Text>().text);
		}

		[Fact]
		public void ABuildingMovedToAFreeCellStaysThere()
		{
			var player = GameStart.Scene();
			var house = BuildHouse(player, new Vector3(-10f, 0f, 8f));
			LongPress(new Vector3(-10f, 0f, 8f));
			Assert.Equal(Map.MapControlMode.Drag, Map.instance.currentMode);
			PutDown(new Vector3(-14f, 0f, 8f));
			Assert.Equal(new Vector3(-14f, 0f, 8f), house.ViewObjectPosition);

			player = Restart(player);
			// The house is found by the ID it had before the restart, so the saved position is
			// checked on the same building.
			Assert.Equal(new Vector3(-14f, 0f, 8f), player.Entities.GetEntityByID(house.ID).ViewObjectPosition);
		}

		[Fact]
		public void AHousesFenceStandsAroundItAndFollowsItWhenMoved()
		{
			var player = GameStart.Scene();
			var house = BuildHouse(player, new Vector3(-10f, 0f, 8f));
			// The map takes the new house a moment after it stands.
			Frames(10);
			var fences = Mimenia.SDK.Fences.HouseFenceBuilder.Instance;
			Assert.All(player.Entities.GetEntities(EntityCategory.House), _h => Assert.True(fences.FenceExists(_h.ID)));
			// The 12 nodes of the ring around the 2 x 2 house, centred on it.
			var tiles = fences.Fences.Find(f => f.HouseId == house.ID).FenceTiles;
			Assert.Equal(12, tiles.Count);
			// The ring's tiles sit symmetrically around the house, so their mean position is the
			// house's centre.
			Assert.Equal(new Vector3(-10f, 0f, 8f), tiles.Aggregate(Vector3.zero, (_sum, _t) => _sum + _t.GameObject.transform.position) / 12f);

			LongPress(new Vector3(-10f, 0f, 8f));
			PutDown(new Vector3(-14f, 0f, 8f));
			Assert.Equal(new Vector3(-14f, 0f, 8f), house.ViewObjectPosition);
			tiles = fences.Fences.Find(f => f.HouseId == house.ID).FenceTiles;
			Assert.Equal(12, tiles.Count);
			Assert.Equal(new Vector3(-14f, 0f, 8f), tiles.Aggregate(Vector3.zero, (_sum, _t) => _sum + _t.GameObject.transform.position) / 12f);

			// Restart's returned player is not needed here; the fence builder is fetched again
			// from Instance, which after the reset belongs to the new scene.
			Restart(player);
			Frames(2);
			Assert.True(Mimenia.SDK.Fences.HouseFenceBuilder.Instance.FenceExists(house.ID));
		}

		[Fact]
		public void ASoldBuildingPaysThreeQuartersOfItsPriceAndLeaves()
		{
			// One of the town's first houses, with its fence: 12 tiles at 5 coins.
			var player = GameStart.Scene();
			var house = player.Entities.GetEntities(EntityDatabase.instance[1]).First();
			ushort id = house.ID;
			int population = player.Population.Value;
			LongPress(house.ViewObjectWorldPosition);
			// The sell and store buttons sit on the drag panel, which the long press opened.
			Click(HUD.instance, "dragPanel/sellButton");
			var sale = GUIManager.Instance.GetWindow<UISaleBuilding>();
			Assert.True(sale.IsOpened);
			// The house's 100 coins plus its fence's 12 × 5 = 60 give 160, and three quarters of
			// that is 120.
			Assert.Equal("120", sale.transform.Find("priceText").GetComponent<Text>().text);
			Click(sale, "okButton");
			Frames(2);
			Assert.Equal(120, (int)player.Items.Coins.Count);
			Assert.Null(player.Entities.GetEntityByID(id));
			Assert.False(Mimenia.SDK.Fences.HouseFenceBuilder.Instance.FenceExists(id));
			// The sale takes away the same 5 people that building a house adds.
			Assert.Equal(population - 5, player.Population.Value);

			player = Restart(player);
			Assert.Null(player.Entities.GetEntityByID(id));
			Assert.Equal(120, (int)player.Items.Coins.Count);
			Assert.Equal(population - 5, player.Population.Value);
		}

		[Fact]
		public void AStoredBuildingLeavesTheMapAndComesBackFromTheStorage()
		{
			// One of the town's first houses, with its fence: 12 tiles at 5 coins.
			var player = GameStart.Scene();
			var house = player.Entities.GetEntities(EntityDatabase.instance[1]).First();
			ushort id = house.ID;
			int population = player.Population.Value;
			LongPress(house.ViewObjectWorldPosition);
			Click(HUD.instance, "dragPanel/storeButton");
			var window = GUIManager.Instance.GetWindow<UIMoveBuildingsInStorage>();
			Assert.True(window.IsOpened);
			Click(window, "okButton");
			Frames(2);
			Assert.Null(player.Entities.GetEntityByID(id));
			Assert.Equal(population - 5, player.Population.Value);

			player = Restart(player);
			Assert.Null(player.Entities.GetEntityByID(id));
			Click(HUD.instance, "storageButton");
			var storage = GUIManager.Instance.GetWindow<StoragePanel>();
			Assert.True(storage.IsOpened);
			Click(storage.GetComponentsInChildren<StoredBuildingPrefab>().Single(), "button");
			Frames(2);
			// Taking the building from storage puts it back into drag mode, so PutDown places it
			// as it would a newly bought one.
			PutDown(new Vector3(-10f, 0f, 8f));
			var back = player.Entities.GetEntities(EntityDatabase.instance[1]).Single(e => e.ViewObjectPosition == new Vector3(-10f, 0f, 8f));
			Assert.Equal(population, player.Population.Value);

			player = Restart(player);
			Assert.Equal(new Vector3(-10f, 0f, 8f), player.Entities.GetEntityByID(back.ID).ViewObjectPosition);
			Assert.Equal(population, player.Population.Value);
			Click(HUD.instance, "storageButton");
			// Once placed again, the building is no longer listed in the storage window.
			Assert.Empty(GUIManager.Instance.GetWindow<StoragePanel>().GetComponentsInChildren<StoredBuildingPrefab>());
		}

		[Fact]
		public void APlacedBuildingTakenBackCostsNothing()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 100);
			Buy(0);
			Frames(2);
			// Not bought yet, it is neither sold nor stored.
			Assert.False(HUD.instance.transform.Find("dragPanel/sellButton").gameObject.activeSelf);
			Assert.False(HUD.instance.transform.Find("dragPanel/storeButton").gameObject.activeSelf);
			Click(HUD.instance, "dragPanel/cancelDragButton");
			Frames(2);
			Assert.Null(player.Entities.GetEntity<EntityBuilder>());
			Assert.Equal(100, (int)player.Items.Coins.Count);
		}

		[Fact]
		public void CoinsThatAreShortAreOfferedForGemsAndDecliningTakesTheSiteAway()
		{
			var player = GameStart.Scene();
			// 60 coins is 40 short of the house's 100, so confirming the site opens the offer to
			// pay the rest with gems.
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 60);
			Buy(0);
			Frames(2);
			PutDown(new Vector3(-10f, 0f, 8f));
			var offer = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			Assert.True(offer.IsOpened);
			Click(offer, "closeButton");
			Frames(2);
			Assert.Null(player.Entities.GetEntity<EntityBuilder>());
			Assert.Equal(60, (int)player.Items.Coins.Count);
		}

		[Fact]
		public void ASiteSavedWhileItBuildsGoesOnAfterALoad()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 100);
			int experience = (int)player.Items.Experience.Count;
			Buy(0);
			Frames(2);
			PutDown(new Vector3(-10f, 0f, 8f));
			// The site is saved after 10 of its 30 s.
			Frames(10, 1f);

			player = Restart(player);
			var site = player.Entities.GetEntity<EntityBuilder>();
			Assert.Equal(EntityDatabase.instance[1], site.Entity);
			Assert.Equal(new Vector3(-10f, 0f, 8f), site.ViewObjectPosition);
			// The clock of this process starts again with the new start.
			Frames(35, 1f);
			Assert.Null(player.Entities.GetEntity<EntityBuilder>());
			Assert.Equal(new Vector3(-10f, 0f, 8f), player.Entities.GetEntityByID(site.ID).ViewObjectPosition);
			// The house's completion adds its 10 experience once, although the build ran across a
			// save and load.
			Assert.Equal(experience + 10, (int)player.Items.Experience.Count);
		}

		[Fact]
		public void ASitePutDownOnAnotherBuildingOrInALockedZoneStaysInTheDrag()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 100);
			var house = player.Entities.GetEntities(EntityDatabase.instance[1]).First();
			Buy(0);
			Frames(2);
			// Put down onto an existing house, the site is refused and stays in the drag.
			PutDown(house.ViewObjectWorldPosition);
			Assert.Equal(Map.MapControlMode.Drag, Map.instance.currentMode);
			// Nor in a zone that is not open yet.
			PutDown(new Vector3(12f, 0f, 6f));
			Assert.Equal(Map.MapControlMode.Drag, Map.instance.currentMode);
			// Neither refused spot charged for the site, so the 100 coins are untouched.
			Assert.Equal(100, (int)player.Items.Coins.Count);
		}

		[Fact]
		public void ABuildingWithoutBuildTimeStandsAtOnce()
		{
			var player = GameStart.Scene();
			// 10 coins is the tree's price, which leaves 0 once it is placed.
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 10);
			int trees = player.Entities.GetEntities(EntityDatabase.instance[4]).Count;
			// The tree, first of the decorations.
			Buy(2);
			Frames(2);
			PutDown(new Vector3(-9.5f, 0f, 8.5f));
			Assert.Null(player.Entities.GetEntity<EntityBuilder>());
			Assert.Equal(trees + 1, player.Entities.GetEntities(EntityDatabase.instance[4]).Count);
			Assert.Equal(0, (int)player.Items.Coins.Count);
		}

		[Fact]
		public void SitesCountTowardsTheLimitOfABuilding()
		{
			// Three of the five houses stand in the town from the start.
			var player = GameStart.Scene();
			// 300 coins pays for three houses; two sites take 200, and the 100 left shows the
			// third purchase was refused because of the limit, not for want of coins.
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 300);
			foreach (float x in new[] { -10f, -14f })
			{
				Buy(0);
				Frames(2);
				PutDown(new Vector3(x, 0f, 8f));
			}
			Buy(0);
			Assert.True(ShopWindow.instance.IsOpened);
			Assert.Equal("You have as many of these as you may build", SoaringText.instance.GetComponentInChildren<Text>().text);
			Assert.Equal(100, (int)player.Items.Coins.Count);
		}
	}
}
