/*
 * Plays a player's taps, drags and long presses against the start scene by setting the mouse
 * position and button through UnityEngine.Input and stepping the engine 0.02 s per frame. The
 * static import of GameStart lets tests tap and click directly, while local helpers place the
 * pointer over map points projected through the active camera. The drag tests follow
 * Map.instance.currentMode from Normal into Drag and back as the dragPanel's buttons confirm,
 * cancel or store. Some of them save and restart to see which position persists.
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
	/// What a player does by tapping: the main interface's buttons and their windows, taps and long presses on the map.
	/// </summary>
	[Collection("Engine")]
	public class TapTests : IDisposable
	{
		public TapTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		private static void Frames(int _count)
		{
			// Each frame advances 0.02 s, so 40 frames hold a press for 0.8 s.
			for (int i = 0; i < _count; i++)
				Engine.Step(0.02f);
		}

		/// <summary>
		/// The pointer over a point of the map.
		/// </summary>
		private static void Point(Vector3 _world)
		{
			UnityEngine.Input.SetMousePosition(GameCamera.CameraActive.WorldToScreenPoint(_world));
		}

		/// <summary>
		/// A press held still on the map object (over its middle) until it counts as a long press; a walker that passes or stands
		/// under the finger takes the press, and the player lets go and presses again.
		/// </summary>
		private static void LongPress(MapObject _object)
		{
			Point(_object.transform.position + Vector3.up * 0.5f);
			// Makes up to ten tries, each letting go for two frames and then holding for forty. It
			// stops as soon as the map enters Drag mode, so a walker taking one press only costs a
			// retry.
			for (int press = 0; press < 10 && Map.instance.currentMode != Map.MapControlMode.Drag; press++)
			{
				UnityEngine.Input.SetMouseButton(0, false);
				Frames(2);
				UnityEngine.Input.SetMouseButton(0, true);
				Frames(40);
			}
		}

		/// <summary>
		/// The held pointer moves to the point and lets go.
		/// </summary>
		private static void DragTo(Vector3 _world)
		{
			Point(_world);
			Frames(2);
			// The two frames with the button still held let the map follow the pointer before the
			// release.
			UnityEngine.Input.SetMouseButton(0, false);
			Frames(1);
		}

		private static MapObject View(Player _player, string _name, int _index = 0)
		{
			// Picks the _index-th entity, counting from 0, whose data name matches, and returns
			// its view's MapObject.
			return _player.Entities.GetEntities(e => e.EntityData.name == _name)[_index].ViewGameObject.GetComponent<MapObject>();
		}

		[Fact]
		public void ATapSelectsABuildingAndASecondTapActsOnIt()
		{
			var player = GameStart.Scene(20);
			MapObject farm = View(player, "farm");
			Tap(farm.transform.position + Vector3.up * 0.5f);
			Assert.Same(farm, Map.instance.Selected);
			Assert.True(SelectionHighlight.instance.gameObject.activeSelf);
			// A first tap only selects and highlights; the produce window opens on the second tap,
			// targeting just this farm.
			Assert.Null(GUIManager.GetOpened(typeof(UIProduceInterface)));

			Tap(farm.transform.position + Vector3.up * 0.5f);
			Assert.Equal(new[] { farm.data.Entity }, ((UIProduceInterface)GUIManager.GetOpened(typeof(UIProduceInterface))).GetTargets());
		}

		[Fact]
		public void ADragOnOpenGroundMovesTheViewWithTheFingerAndATapAfterItStillSelects()
		{
			var player = GameStart.Scene(20);
			MapObject farm = View(player, "farm");
			Vector3 ground = farm.transform.position + new Vector3(0, 0, -4), view = GameCamera.instance.transform.position;
			Vector3 from = Camera.main.WorldToScreenPoint(ground);
			// Nothing lies within 500 units under the start point, so the drag begins on bare
			// ground rather than on a building.
			Assert.False(Physics.Raycast(Camera.main.ScreenPointToRay(from), 500));

			// The ground under the finger stays under it.
			GameStart.Drag(ground, new Vector3(150, 100, 0));
			Assert.NotEqual(view, GameCamera.instance.transform.position);
			// After the finger moves 150 by 100 pixels, the ground point read under the new screen
			// position lies within 0.01 of where it began.
			Assert.True((GameCamera.instance.ScreenPointToNavCoord(from + new Vector3(150, 100, 0)) - ground).magnitude < 0.01f);
			Assert.Null(Map.instance.Selected);

			Tap(farm.transform.position + Vector3.up * 0.5f);
			Assert.Same(farm, Map.instance.Selected);
		}

		[Fact]
		public void ALongPressDragsAHouseToAFreeCellWhereItStays()
		{
			var player = GameStart.Scene(20);
			MapObject house = View(player, "house");
			var id = house.data.Entity.ID;
			Vector3 view = GameCamera.instance.transform.position;
			LongPress(house);
			Assert.Equal(Map.MapControlMode.Drag, Map.instance.currentMode);
			DragTo(new Vector3(-10, 0, -10));
			Frames(1);
			// The house is dragged, not the view.
			Assert.Equal(view, GameCamera.instance.transform.position);
			// The drag panel stays on screen until one of its buttons ends the drag.
			Assert.True(HUD.instance.transform.Find("dragPanel").gameObject.activeSelf);
			Click(HUD.instance.transform.Find("dragPanel"), "confirmDragButton");

			Assert.Equal(Map.MapControlMode.Normal, Map.instance.currentMode);
			Assert.Equal(new Vector3(-10, 0, -10), house.data.Entity.ViewObjectPosition);
			// Every node of the house lies within one unit of its new place, so its cells moved
			// with it.
			Assert.All(house.Nodes, n => Assert.True(((Vector3)n.position - new Vector3(-10, 0, -10)).magnitude < 1));
			player.Save();
			player = GameStart.Restart(20);
			// The new position survives a save and a restart.
			Assert.Equal(new Vector3(-10, 0, -10), player.Entities.GetEntityByID(id).ViewObjectPosition);
		}

		[Fact]
		public void ADraggedHouseStaysUpOverAnotherOrALockedZoneAndCancelTakesItBack()
		{
			var player = GameStart.Scene(20);
			MapObject house = View(player, "house"), other = View(player, "house", 1);
			Vector3 start = house.transform.position;
			LongPress(house);
			var panel = HUD.instance.transform.Find("dragPanel");
			foreach (var place in new[] { other.transform.position, new Vector3(12, 0, 6) })
			{
				// Another press on the map takes the dragged house on.
				UnityEngine.Input.SetMouseButton(0, true);
				Frames(1);
				DragTo(place);
				Click(panel, "confirmDragButton");
				// The confirm is refused both over the other house and at (12, 0, 6), so Drag mode
				// holds.
				Assert.Equal(Map.MapControlMode.Drag, Map.instance.currentMode);
			}
			Click(panel, "cancelDragButton");
			Assert.Equal(Map.MapControlMode.Normal, Map.instance.currentMode);
			// Cancel puts the house back exactly at its start.
			Assert.Equal(start, house.transform.position);
		}

		[Fact]
		public void AQuitDuringARefusedDropRestartsWithTheHouseAtItsOldCell()
		{
			var player = GameStart.Scene(20);
			MapObject house = View(player, "house"), other = View(player, "house", 1);
			var id = house.data.Entity.ID;
			Vector3 start = house.data.Entity.ViewObjectPosition;
			LongPress(house);
			DragTo(other.transform.position);
			Click(HUD.instance.transform.Find("dragPanel"), "confirmDragButton");
			Frames(10);
			// The refused confirm leaves the house away from its start while the drag goes on.
			Assert.Equal(Map.MapControlMode.Drag, Map.instance.currentMode);
			Assert.NotEqual(start, house.data.Entity.ViewObjectPosition);

			Engine.Quit();
			player = GameStart.Restart(20);
			// Quitting without a confirmed drop keeps the saved position, so the restart places
			// the house at its old cell.
			Assert.Equal(start, player.Entities.GetEntityByID(id).ViewObjectPosition);
		}

		[Fact]
		public void TheDraggedHouseGoesIntoStorageAndTheDragEnds()
		{
			var player = GameStart.Scene(20);
			MapObject house = View(player, "house");
			var entity = house.data.Entity;
			LongPress(house);
			DragTo(house.transform.position + Vector3.up * 0.5f);
			Click(HUD.instance.transform.Find("dragPanel"), "storeButton");
			var window = GUIManager.Instance.GetWindow<UIMoveBuildingsInStorage>();
			Assert.True(window.IsOpened);
			// Confirming the storage window ends the drag and removes the entity from the player's
			// entities.
			Click(window, "okButton");
			Frames(3);

			Assert.False(window.gameObject.activeSelf);
			Assert.Equal(Map.MapControlMode.Normal, Map.instance.currentMode);
			Assert.Null(player.Entities.GetEntityByID(entity.ID));
		}

		[Fact]
		public void AReplayedTapReachesTheMap()
		{
			var player = GameStart.Scene(20);
			MapObject farm = View(player, "farm");
			// The replay sets the game's own input.
			Mimenia.SDK.Input.ManualInputMode = true;
			try
			{
				Mimenia.SDK.Input.mousePosition = GameCamera.CameraActive.WorldToScreenPoint(farm.transform.position + Vector3.up * 0.5f);
				foreach (var state in new[] { Mimenia.SDK.Input.MouseState.Down, Mimenia.SDK.Input.MouseState.Up, Mimenia.SDK.Input.MouseState.NotPressed })
				{
					// Each state holds for one frame, so the map sees a press, then a release,
					// then no button.
					Mimenia.SDK.Input.SetMouseButton(0, state);
					Frames(1);
				}
			}
			finally
			{
				// ManualInputMode is static and is turned off in finally, so it never stays on for
				// later tests.
				Mimenia.SDK.Input.ManualInputMode = false;
			}
			Assert.Same(farm, Map.instance.Selected);
		}

		[Fact]
		public void EachMainInterfaceButtonOpensItsWindowAndTheWindowCloses()
		{
			GameStart.Scene();
			var hud = HUD.instance;
			foreach (var (button, type) in new[] { ("friendsButton", typeof(UIFriendsInterface)), ("settingsButton", typeof(UISettingsInterface)),
				("bankButton", typeof(UIBank)), ("rouletteButton", typeof(UIRoulette)), ("storageButton", typeof(StoragePanel)) })
			{
				Click(hud, button);
				var window = GUIManager.GetOpened(type);
				Assert.NotNull(window);
				// The storage panel has no close button: a tap beside it, on the background, closes it.
				if (window.transform.Find("closeButton") != null)
					Click(window, "closeButton");
				else
					WindowBackground.Instance.OnPointerClick(new PointerEventData(null));
				// Two frames let the closing play out before the window is checked as hidden.
				Frames(2);
				Assert.False(window.gameObject.activeSelf);
			}
		}

		[Fact]
		public void TheSettingsWindowTicksTheLanguageAndWritesAReport()
		{
			GameStart.Scene();
			Click(HUD.instance, "settingsButton");
			var settings = GUIManager.Instance.GetWindow<UISettingsInterface>();
			var english = settings.GetComponentsInChildren<LanguageToggleButton>().Single(l => l.myLanguage == LanguageCode.EN);
			english.GetComponent<Button>().OnPointerClick(new PointerEventData(null));
			Assert.Equal(LanguageCode.EN, Language.CurrentLanguage);
			Assert.True(english.transform.Find("okImage").GetComponent<Image>().enabled);

			// The report is offered once the settings close, and written on the player's word.
			Click(settings, "reportButton");
			Click(settings, "closeButton");
			Frames(3);
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
			Assert.True(dialog.IsOpened);
			string report = System.IO.Path.Combine(Application.persistentDataPath, "report.txt");
			// The old report is deleted first, so the check reads a file that this press wrote.
			System.IO.File.Delete(report);
			dialog.GetComponentsInChildren<UIDialogButton>().Single(b => b.Text.text == Language.Get("make_report")).Button.OnPointerClick(new PointerEventData(null));
			Assert.StartsWith("version:", System.IO.File.ReadAllText(report));
		}

		[Fact]
		public void TheCountersShowTheLoadedItems()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 100);
			player.Items.AddItem(ItemDatabase.instance.bankCurrencyId, 1);
			player.Items.AddItem(ItemDatabase.instance.expId, 30);
			player.Save(true);

			// The next start on this device loads them.
			GameStart.Restart();
			var counters = HUD.instance.GetComponentsInChildren<UIItemCountSlider>();
			// The counters run basic currency, bank currency, then experience, and show exactly
			// the loaded counts.
			Assert.Equal(new[] { "100", "1", "30" }, counters.Select(c => c.GetComponentInChildren<Text>().text));
		}
	}
}
