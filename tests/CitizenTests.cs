using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The town's people from the start's scene: citizens walk and ask for goods, a tap hands them in; tourists land
	/// when the ship returns; the pet in its tent.
	/// </summary>
	[Collection("Engine")]
	public class CitizenTests : IDisposable
	{
		public CitizenTests()
		{
			Engine.Reset();
			GameStart.ForgetPopulation();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
			GameStart.ForgetPopulation();
		}

		internal static void Frames(int _count, float _frame = 0.1f)
		{
			for (int i = 0; i < _count; i++)
				Engine.Step(_frame);
		}

		/// <summary>
		/// The first tap on a map object selects it, the second acts on it. A walker can slip out from under the finger
		/// while the tap lasts, or another's bubble pop up in front of it: the player then taps again, a few times at most.
		/// </summary>
		internal static void TapTwice(EntityBase _entity, Func<bool> _acted)
		{
			for (int tap = 0; tap < 6 && !_acted(); tap++)
				TapInTheClear(_entity);
			Assert.True(_acted());
		}

		/// <summary>
		/// A walker moves and others pass in front of it: the tap comes when a ray at its current place reaches it, once it
		/// has grown out of the ground or got over the squash of the tap before (0.3 s).
		/// </summary>
		private static void TapInTheClear(EntityBase _entity)
		{
			Frames(4);
			GameStart.RunUntil(() => InTheClear(_entity));
			GameStart.Tap(Above(_entity));
		}

		private static bool InTheClear(EntityBase _entity)
		{
			return _entity.ViewObject != null && Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(Above(_entity))), out RaycastHit hit, 500)
				&& hit.transform == _entity.ViewObject.Transform;
		}

		/// <summary>
		/// A citizen (or tourist, by _name) with a request, standing in the clear: a tap on it reaches it.
		/// </summary>
		internal static EntityCitizen Asking(Player _player, string _name = "citizen")
		{
			EntityCitizen asking = null;
			GameStart.RunUntil(() => (asking = _player.Entities.GetEntities<EntityCitizen>().Find(c => c.Quest != null && c.ViewObject != null
				&& c.EntityData.name == _name && InTheClear(c))) != null, 0.05f);
			return asking;
		}

		/// <summary>
		/// The middle of the walker's collider, which grows out of the ground as it appears and squashes when it is selected.
		/// </summary>
		private static Vector3 Above(EntityBase _entity)
		{
			return _entity.ViewObject.Transform.GetComponent<Collider>().bounds.center;
		}

		[Fact]
		public void CitizensWalkAndATapHandsTheirRequestInForItsReward()
		{
			Player player = GameStart.Scene();
			var citizens = player.Entities.GetEntities<EntityCitizen>().FindAll(c => c.EntityData.name == "citizen");
			Assert.NotEmpty(citizens);
			var start = citizens.ConvertAll(c => c.ViewObjectWorldPosition);
			Frames(50);
			Assert.Contains(citizens, c => c.ViewObject != null && Vector3.Distance(c.ViewObjectWorldPosition, start[citizens.IndexOf(c)]) > 0.5f);

			// One asks: its bubble shows the good that it asks for.
			EntityCitizen asking = Asking(player);
			var bubble = Bubbles.Get(asking.BubbleNode, "questBubble");
			Assert.NotNull(bubble);
			QuestInfo request = asking.Quest;

			foreach (var task in request.tasks)
				player.Items.AddItem(task.Item.id, (int)task.Item.Count);
			int coins = player.Items.ItemCount(player.Items.Coins.id);
			QuestInfo sold = null, soldToAll = null;
			asking.OnSold += (c, q) => sold = q;
			Action<EntityCitizen, QuestInfo> onGlobalSold = (c, q) => soldToAll = c == asking ? q : soldToAll;
			EntityCitizen.OnGlobalSold += onGlobalSold;
			TapTwice(asking, () => asking.Quest == null);
			EntityCitizen.OnGlobalSold -= onGlobalSold;

			Assert.Null(asking.Quest);
			// The sale tells its listeners which request it was.
			Assert.Same(request, sold);
			Assert.Same(request, soldToAll);
			foreach (var task in request.tasks)
				Assert.Equal(0, player.Items.ItemCount(task.Item.id));
			Assert.Equal(coins + request.rewards.Find(r => r.itemID == player.Items.Coins.id).itemCount, player.Items.ItemCount(player.Items.Coins.id));
			Assert.Null(Bubbles.Get(asking.BubbleNode, "questBubble"));
		}

		[Fact]
		public void ARequestWithoutTheGoodsIsRefusedWithWhatIsMissing()
		{
			Player player = GameStart.Scene();
			EntityCitizen asking = Asking(player);
			QuestInfo request = asking.Quest;
			int coins = player.Items.ItemCount(player.Items.Coins.id);

			var window = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			var missing = request.tasks.Select(t => "0/" + (int)t.Item.Count);
			// A tap that meets the girl's bubble in front shows her missing cat: that window is closed and the tap is made again.
			TapTwice(asking, () =>
			{
				bool shown = window.IsOpened && window.GetComponentsInChildren<ItemPrefab>().Select(c => c.GetComponentInChildren<Text>().text).SequenceEqual(missing);
				if (window.IsOpened && !shown)
					window.Close();
				return shown;
			});

			// Bought with too few gems, the offer opens the bank; closed, nothing is taken.
			GameStart.Click(window, "okButton");
			var bank = GUIManager.Instance.GetWindow<UIBank>();
			Assert.True(bank.IsOpened);
			GameStart.Click(bank, "closeButton");
			Assert.Same(request, asking.Quest);
			Assert.Equal(coins, player.Items.ItemCount(player.Items.Coins.id));

			// Held still, the citizen gives its request up, and tells its listeners which one it was.
			QuestInfo rejected = null;
			asking.OnRejected += (c, q) => rejected = q;
			asking.StateChange(EntityState.IDLE);
			Assert.Null(asking.Quest);
			Assert.Same(request, rejected);
		}

		[Fact]
		public void ThePetInItsTentIsTamedForItsPriceAndGivesItsReward()
		{
			Player player = GameStart.Scene();
			var pet = player.Entities.GetEntity<EntityPet>();
			Assert.Equal("pet_dog", pet.ViewObject.GetComponent<IPet>().Name);
			Vector3 tent = pet.ViewObject.Transform.position + Vector3.up * 0.5f;

			// Without the wheat that it costs, the dialog offers it for gems; with it, taming starts.
			GameStart.Tap(tent);
			GameStart.Tap(tent);
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
			Assert.True(dialog.IsOpened);
			Assert.Equal(Language.Get("tame_pet"), dialog.transform.Find("title").GetComponent<Text>().text);
			player.Items.AddItem(4, 3);
			dialog.GetComponentsInChildren<UIDialogButton>().Single(b => b.Text.text == Language.Get("confirm")).Button.onClick.Invoke();
			Assert.Equal(0, player.Items.ItemCount(4));
			Assert.True(pet.IsRepairing);

			// While it is tamed, a tap shows the time left, and the window stays until then.
			var progress = GUIManager.Instance.GetWindow<UIProgressInterface>();
			TapTwice(pet, () => progress.IsOpened);
			Frames(2);
			Assert.True(progress.IsOpened);
			var job = pet.GetData<ComponentJobQueueData>().GetCurrentJob();
			Assert.Equal(Mimenia.SDK.Tools.Clocks.SecToTime(job.endingTime - Mimenia.SDK.Tools.Clocks.time), progress.transform.Find("timeText").GetComponent<Text>().text);
			Assert.Equal(Language.Get("tame_pet"), progress.transform.Find("titleText").GetComponent<Text>().text);

			// Tamed after its time: the tent's ribbon shows and a tap takes the experience.
			Frames(31, 1f);
			Assert.True(pet.IsRepaired);
			Assert.True(pet.ViewObject.GetComponent<TentGenerator>().RibbonVisible);
			int experience = player.Items.ItemCount(player.Items.Experience.id);
			GameStart.Tap(tent);
			GameStart.Tap(tent);
			Assert.Equal(experience + 20, player.Items.ItemCount(player.Items.Experience.id));
			Assert.False(pet.IsRepairing);
		}

		[Fact]
		public void TouristsLandWhenTheShipReturnsAsManyAsItCarriesAndStayAfterARestart()
		{
			Player player = GameStart.Scene();
			CBQuestManager quests = player.Quests;
			EntityBase wharf = player.Entities.GetEntity("Wharf");
			foreach (var item in quests.ShipRepairItems.Concat(quests.HotelUpgradeItems).Concat(quests.TouristShopUpgradeItems))
				player.Items.AddItem(item.id, (int)item.Count);
			// The hotel's and the boat's upgrades: the ship carries two tourists more.
			FestivalTests.TapBuilding(player.Entities.GetEntity("Hotel"));
			GameStart.Click(GUIManager.Instance.GetWindow<UIHotelInterface>(), "upgradeButton");
			GameStart.Click(GUIManager.Instance.GetWindow<UIUpgradeHotelInterface>(), "upgradeButton");
			FestivalTests.TapBuilding(player.Entities.GetEntity("TouristShop"));
			GameStart.Click(GUIManager.Instance.GetWindow<UIUpgradeTouristShopInterface>(), "touristButton");
			GameStart.Click(GUIManager.Instance.GetWindow<UIUpgradeTouristBoatInterface>(), "upgradeButton");
			Assert.Equal(7, quests.currentShipCapacity);
			FestivalTests.TapBuilding(wharf);
			GameStart.Click(GUIManager.Instance.GetWindow<UIRepairShip>(), "okButton");
			FestivalTests.TapBuilding(wharf);
			Assert.True(quests.currentShipTimer > 0);
			Assert.Empty(player.Entities.GetEntities<EntityTourist>());

			// The ship comes back after its wait and its tourists come ashore one after another, each with a request.
			Engine.Step(quests.ShipWaitTime);
			Frames(40, 1f);
			var tourists = player.Entities.GetEntities<EntityTourist>();
			Assert.Equal(7, tourists.Count);
			Assert.All(tourists, t => Assert.NotNull(t.ViewObject));
			Assert.Contains(tourists, t => t.Quest != null);

			// Saved with the profile, they are ashore again at the next start.
			player.Save();
			player = GameStart.Restart();
			Frames(40, 1f);
			tourists = player.Entities.GetEntities<EntityTourist>();
			Assert.Equal(7, tourists.Count);
			Assert.All(tourists, t => Assert.NotNull(t.ViewObject));
		}

		[Fact]
		public void TheGirlsLostCatIsCaughtByATapAndHandedToHerForHerReward()
		{
			Player player = GameStart.Scene();
			EntityCat cat = null;
			GameStart.RunUntil(() => (cat = player.Entities.GetEntity<EntityCat>()) != null && cat.ViewObject != null, 0.05f);
			var girl = player.Entities.GetEntity<EntityGirl>();
			QuestInfo request = girl.Quest;
			Assert.Equal(EntityState.BROKEN, girl.CurrentEntityState);
			Assert.Equal(new[] { player.Items.GetItem("cat").id }, request.tasks.Select(t => t.Item.id));

			// Without her cat, her tap shows it missing, with no offer of it for gems.
			var missing = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			TapTwice(girl, () => missing.IsOpened);
			Assert.Equal(new[] { "0/1" }, missing.GetComponentsInChildren<ItemPrefab>().Select(c => c.GetComponentInChildren<Text>().text));
			Assert.False(missing.transform.Find("okButton").gameObject.activeSelf);
			GameStart.Click(missing, "closeButton");

			// The sitting cat is caught: the player holds it and it leaves the map.
			TapTwice(cat, () => player.Entities.GetEntity<EntityCat>() == null);
			Assert.Equal(1, player.Items.ItemCount(player.Items.GetItem("cat").id));
			Assert.Null(player.Entities.GetEntity<EntityCat>());

			// Handed to the girl, it fulfils her request for its reward, and she is happy again.
			int coins = player.Items.ItemCount(player.Items.Coins.id);
			TapTwice(girl, () => girl.Quest == null);
			Assert.Null(girl.Quest);
			Assert.Equal(0, player.Items.ItemCount(player.Items.GetItem("cat").id));
			Assert.Equal(coins + request.rewards.Find(r => r.itemID == player.Items.Coins.id).itemCount, player.Items.ItemCount(player.Items.Coins.id));
			Assert.Equal(EntityState.Normal, girl.CurrentEntityState);

			// Her spawner, once gone (as its scene unloads), answers no more loads.
			GirlSpawner spawner = GirlSpawner.Instance;
			UnityEngine.Object.Destroy(spawner);
			Frames(1);
			Assert.False(GameStart.HoldsDestroyed<GirlSpawner>(typeof(Player), "OnAfterLoaded"));
		}
	}
}
