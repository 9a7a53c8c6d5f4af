using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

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

		private static void Click(Component _owner, string _button)
		{
			_owner.transform.Find(_button).GetComponent<Button>().OnPointerClick(new PointerEventData(null));
		}

		private static void Frames(int _count)
		{
			for (int i = 0; i < _count; i++)
				Engine.Step(0.02f);
		}

		/// <summary>
		/// Presses and releases the pointer over the point of the map.
		/// </summary>
		private static void Tap(Vector3 _world)
		{
			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(_world));
			UnityEngine.Input.SetMouseButton(0, true);
			Frames(1);
			UnityEngine.Input.SetMouseButton(0, false);
			Frames(1);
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

			// The recipe carried over the map and let go over the farm.
			UnityEngine.Input.SetMouseButton(0, true);
			recipe.OnBeginDrag(new PointerEventData(null));
			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(farm.ViewObjectWorldPosition));
			Frames(2);
			UnityEngine.Input.SetMouseButton(0, false);
			Frames(2);
			Assert.Equal(2, farm.jobs.GetJobs().Count);
		}

		[Fact]
		public void TheMillAsksForTheWheatItLacksAndTakesItWhenTheJobIsQueued()
		{
			var player = GameStart.Scene();
			var mill = Producer<EntityProducer>(player, "mill");
			var window = OpenWindow(mill);
			var flour = window.GetComponentsInChildren<RecipePrefab>()[0];
			Click(flour, "button");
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
	}
}
