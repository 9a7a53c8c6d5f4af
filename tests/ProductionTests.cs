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
	/// Production from the start program's scene: the producer's window and its recipes, jobs paid in their
	/// ingredients, the queue and its slots, the speed-up, the drops collected by tap and the level-up.
	/// </summary>
	[Collection("Engine")]
	public class ProductionTests : IDisposable
	{
		public ProductionTests()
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
			for (int i = 0; i < _count; i++)
				Engine.Step(0.02f);
		}

		private static T Producer<T>(Player _player, string _name) where T : EntityBase
		{
			return (T)_player.Entities.GetEntities().Single(e => e.EntityData.name == _name);
		}

		/// <summary>
		/// The first tap selects the producer, the second opens its window.
		/// </summary>
		private static UIProduceInterface OpenWindow(EntityBase _producer)
		{
			Tap(_producer.ViewObjectWorldPosition);
			Tap(_producer.ViewObjectWorldPosition);
			var window = GUIManager.Instance.GetWindow<UIProduceInterface>();
			Assert.True(window.IsOpened);
			return window;
		}

		[Fact]
		public void TheFarmsWindowStartsAJobByTapAndOneByDraggingTheRecipeOntoTheFarm()
		{
			var player = GameStart.Scene();
			var farm = Producer<EntityFarm>(player, "farm");
			var window = OpenWindow(farm);
			var recipe = window.GetComponentsInChildren<RecipePrefab>().Single();
			Assert.Equal("0:20", recipe.transform.Find("timeText").GetComponent<Text>().text);

			Click(recipe, "button");
			Assert.Single(farm.jobs.GetJobs());
			Assert.True(window.transform.Find("speedUpButton").gameObject.activeSelf);

			// The recipe carried from the window over the map and let go over the farm; the view stays.
			Vector3 view = GameCamera.instance.transform.position, onFarm = Camera.main.WorldToScreenPoint(farm.ViewObjectWorldPosition);
			UnityEngine.Input.SetMousePosition(onFarm + new Vector3(200, -150, 0));
			UnityEngine.Input.SetMouseButton(0, true);
			Frames(1);
			recipe.OnBeginDrag(new PointerEventData(null));
			UnityEngine.Input.SetMousePosition(onFarm);
			Frames(2);
			UnityEngine.Input.SetMouseButton(0, false);
			Frames(2);
			Assert.Equal(2, farm.jobs.GetJobs().Count);
			Assert.Equal(view, GameCamera.instance.transform.position);
		}

		[Fact]
		public void TheMillAsksForTheWheatItLacksAndTakesItWhenTheJobIsQueued()
		{
			var player = GameStart.Scene();
			var mill = Producer<EntityProducer>(player, "mill");
			var window = OpenWindow(mill);
			var flour = window.GetComponentsInChildren<RecipePrefab>()[0];
			Assert.Equal("0/2", flour.GetComponentInChildren<TaskBubble>().CountText.text);

			// Dragged, the recipe shows over the idle mill what it asks; let go over the mill, the wheat is lacking.
			UnityEngine.Input.SetMouseButton(0, true);
			flour.OnBeginDrag(new PointerEventData(null));
			Assert.Equal("-2", Bubbles.Get(mill.BubbleNode, "reciept").GetComponentInChildren<Text>().text);
			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(mill.ViewObjectWorldPosition));
			Frames(2);
			UnityEngine.Input.SetMouseButton(0, false);
			Frames(2);
			Assert.Null(Bubbles.Get(mill.BubbleNode, "reciept"));
			var need = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			Assert.True(need.IsOpened);
			Assert.Equal("0/2", need.GetComponentInChildren<ItemPrefab>().GetComponentInChildren<Text>().text);
			Assert.False(mill.jobs.GotJob());

			// Bread wants level 2: its recipe is shown but cannot be tapped.
			Assert.False(window.GetComponentsInChildren<RecipePrefab>()[1].transform.Find("button").GetComponent<Button>().interactable);

			need.Close();
			player.Items.AddItem(4, 2);
			window = OpenWindow(mill);
			Click(window.GetComponentsInChildren<RecipePrefab>()[0], "button");
			Assert.True(mill.jobs.GotJob());
			Assert.Equal(0, player.Items.ItemCount(4));
		}
	
		/// <summary>
		/// Starts the farm's wheat from its window, which then closes.
		/// </summary>
		private static EntityFarm FarmAtWork(Player _player)
		{
			var farm = Producer<EntityFarm>(_player, "farm");
			var window = OpenWindow(farm);
			Click(window.GetComponentsInChildren<RecipePrefab>().Single(), "button");
			Click(window, "closeButton");
			return farm;
		}

		[Fact]
		public void TheRunningJobIsSpedUpForGemsAndTheBankOpensWhenTheyAreShort()
		{
			var player = GameStart.Scene();
			var farm = FarmAtWork(player);
			var window = OpenWindow(farm);
			Click(window, "speedUpButton");
			var speedUp = GUIManager.Instance.GetWindow<UISpeedUp>();
			Assert.True(speedUp.IsOpened);
			Assert.Equal("1", speedUp.transform.Find("priceText").GetComponent<Text>().text);
			Assert.True(UISpeedUpButton.GotTarget(farm));

			Click(speedUp, "speedUpButton");
			Assert.True(GUIManager.Instance.GetWindow<UIBank>().IsOpened);
			Assert.True(farm.jobs.GotJob());

			player.Items.AddItem(ItemDatabase.instance.bankCurrencyId, 3);
			window = OpenWindow(farm);
			Click(window, "speedUpButton");
			Click(speedUp, "speedUpButton");
			Assert.False(speedUp.IsOpened);
			Assert.False(farm.jobs.GotJob());
			Assert.True(farm.jobs.GotDrop());
			Assert.Equal(2, player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));

			// The wheat waits on the farm's table; a tap on its icon collects it.
			Frames(2);
			var icon = farm.ViewObject.GetComponentsInChildren<TableItem>().Single(t => t.Drop != null);
			Tap(icon.transform.position);
			Assert.False(farm.jobs.GotDrop());
			Assert.Equal(1, player.Items.ItemCount(4));
		}

		[Fact]
		public void AReadyDropShowsItsBubbleAndATapCollectsItWithItsExperienceFlyingToTheMainInterface()
		{
			var player = GameStart.Scene();
			var farm = FarmAtWork(player);
			Engine.Run(25, 1f);
			// The drop ready at the quit shows its bubble at the next start, and the table on the farm shows the wheat.
			Engine.Quit();
			player = GameStart.Restart();
			farm = Producer<EntityFarm>(player, "farm");
			Assert.NotNull(Bubbles.Get(farm.BubbleNode, "ind"));
			Assert.Single(farm.ViewObject.GetComponentsInChildren<TableItem>(), t => t.Drop != null);

			// A tap on the bubble selects the farm, as a map object's first tap does; the next one claims the drop.
			Vector3 bubble = Bubbles.Get(farm.BubbleNode, "ind").GetComponentInChildren<IconBubble>().transform.position;
			Tap(bubble);
			Assert.True(farm.jobs.GotDrop());
			Tap(bubble);
			Assert.False(farm.jobs.GotDrop());
			// The drop's bubble goes at the claim, and its icon from the table.
			Assert.Null(Bubbles.Get(farm.BubbleNode, "ind"));
			Assert.DoesNotContain(farm.ViewObject.GetComponentsInChildren<TableItem>(), t => t.Drop != null);
			Assert.Equal(1, player.Items.ItemCount(4));
			Assert.Equal(1, (int)player.Items.Experience.Count);
			Assert.Contains(HUD.instance.GetComponentsInChildren<DropText>(), t => t.GetComponentInChildren<Text>().text == "+1");
			// The first wheat shows in the drop window, then flies to the main interface.
			Frames(3);
			Assert.True(GUIManager.Instance.GetWindow<ItemDropInterface>().IsOpened);
			Engine.Run(4, 0.1f);
			// The idle farm shows its idle bubble.
			Assert.NotNull(Bubbles.Get(farm.BubbleNode, "ind"));
			Assert.False(GUIManager.Instance.GetWindow<ItemDropInterface>().IsOpened);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(AttractedParticles)));
		}

		[Fact]
		public void AtAFullStorageATapOnTheReadyDropLeavesTheExtendWindowOpenAndItExtendsForItsPlanks()
		{
			var player = GameStart.Scene();
			var farm = FarmAtWork(player);
			Engine.Run(21, 1f);
			player.Items.AddItem(7, 1);
			player.Items.AddItem(5, player.Items.Size - player.Items.StorageItemsCount());

			Tap(farm.ViewObjectWorldPosition);
			var extend = GUIManager.Instance.GetWindow<UIExtendStorageInterface>();
			Assert.True(extend.IsOpened);
			Assert.False(GUIManager.Instance.GetWindow<UIProduceInterface>().IsOpened);
			Assert.True(farm.jobs.GotDrop());

			// One plank of the two: the shortage is offered and the storage stays.
			Click(extend, "extendButton");
			var need = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			Assert.True(need.IsOpened);
			Assert.Equal(50, player.Items.Size);
			need.Close();

			player.Items.RemoveItem(5, 1);
			player.Items.AddItem(7, 1);
			Tap(farm.ViewObjectWorldPosition);
			Assert.True(extend.IsOpened);
			Click(extend, "extendButton");
			Assert.Equal(75, player.Items.Size);
			Assert.Equal(0, player.Items.ItemCount(7));
		}

		[Fact]
		public void ATapOnTheDropBubbleThatBringsTheLevelsExperienceShowsTheLevelUpWindow()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.expId, PlayerExperience.maxExp - 1);
			var farm = FarmAtWork(player);
			Engine.Run(20.5f, 0.5f);
			var bubble = Bubbles.Get(farm.BubbleNode, "ind").GetComponentInChildren<IconBubble>();
			Tap(bubble.transform.position);
			Assert.Equal(2, player.level);

			var levelUp = GUIManager.Instance.GetWindow<UILevelUpInterface>();
			GameStart.RunUntil(() => levelUp.IsOpened, 0.1f);
			Assert.Equal("2", levelUp.transform.Find("levelText").GetComponent<Text>().text);
			Assert.NotEmpty(levelUp.GetComponentsInChildren<ItemPrefab>());
			Click(levelUp, "okButton");
			Assert.False(levelUp.IsOpened);
		}

		[Fact]
		public void TheQueueHoldsTheRunningJobAndOnePerSlotAndALockedSlotIsBoughtWithGems()
		{
			var player = GameStart.Scene();
			var farm = Producer<EntityFarm>(player, "farm");
			var window = OpenWindow(farm);
			var recipe = window.GetComponentsInChildren<RecipePrefab>().Single();
			for (int i = 0; i < 4; i++)
				Click(recipe, "button");
			Assert.Equal(3, farm.jobs.GetJobs().Count);

			// The running job's cell shows its job, the locked slot only its price.
			var panel = window.GetComponentInChildren<TaskPanel>().transform;
			Assert.True(panel.Find("currentItem/jobFrame").gameObject.activeSelf);
			Assert.False(panel.Find("currentItem/buyFrame").gameObject.activeSelf);
			var locked = panel.Find("slots2");
			Assert.False(locked.Find("jobFrame").gameObject.activeSelf);
			Assert.Equal("10", locked.Find("buyFrame/buttonText").GetComponent<Text>().text);
			Assert.DoesNotContain(panel.GetComponentsInChildren<Text>(), t => t.text == "0");
			player.Items.AddItem(ItemDatabase.instance.bankCurrencyId, 10);
			Click(locked.Find("buyFrame"), "speedUpButton");
			Assert.Equal(3, farm.jobs.GetQueueSlots());
			Assert.Equal(0, player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));
			// The bought slot shows itself free.
			Assert.False(locked.Find("buyFrame").gameObject.activeSelf);
			Assert.False(locked.Find("jobFrame").gameObject.activeSelf);
			Assert.True(locked.Find("emptyText").gameObject.activeSelf);

			Click(recipe, "button");
			Assert.Equal(4, farm.jobs.GetJobs().Count);
		}
	
		[Fact]
		public void AProducerHeldAndMovedShowsWhatItMakesUntilItIsLetGo()
		{
			var player = GameStart.Scene();
			var farm = Producer<EntityFarm>(player, "farm");
			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(farm.ViewObjectWorldPosition));
			UnityEngine.Input.SetMouseButton(0, true);
			Engine.Run(1f, 0.1f);
			Assert.Equal(Map.MapControlMode.Drag, Map.instance.currentMode);
			var hint = Bubbles.Get(farm.BubbleNode, "hint").GetComponentInChildren<HouseHintBubble>();
			Assert.Equal("1", hint.transform.Find("textProfit").GetComponent<Text>().text);
			Assert.Equal("+0%", hint.transform.Find("textBonus").GetComponent<Text>().text);

			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(farm.ViewObjectWorldPosition + Vector3.right * 2));
			Frames(2);
			UnityEngine.Input.SetMouseButton(0, false);
			Frames(2);
			Assert.Null(Bubbles.Get(farm.BubbleNode, "hint"));
		}
	}
}
