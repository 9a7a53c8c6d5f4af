using System;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Networking;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// The profile's save and load through the game's own Player, built as the scene builds it.
	/// </summary>
	[Collection("Engine")]
	public class PlayerTests : IDisposable
	{
		public PlayerTests()
		{
			Engine.Reset();
			GameStart.NewProcess();
			GameStart.Data();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		private static void SignIn(string _id)
		{
			((Local)Social.Active).SignIn(_id, "Ann");
			SocialManager.Login();
			Assert.Equal(_id, SocialManager.id);
		}

		private static Player.CloudInfo AskServer(Player _player)
		{
			Player.CloudInfo info = null;
			bool answered = false;
			_player.CheckUploadedProfile(delegate(Player.CloudInfo _info)
			{
				info = _info;
				answered = true;
			});
			GameStart.RunUntil(() => answered);
			return info;
		}

		/// <summary>
		/// The upload of a first load lands a few frames later: asks the server until it has the profile.
		/// </summary>
		private static Player.CloudInfo WaitForUpload(Player _player)
		{
			Player.CloudInfo info = AskServer(_player);
			DateTime giveUp = DateTime.Now.AddSeconds(10);
			while (info == null && DateTime.Now < giveUp)
			{
				info = AskServer(_player);
			}
			Assert.NotNull(info);
			return info;
		}

		[Fact]
		public void SaveThenLoadInAFreshPlayerRestoresLevelItemsAndAnEntity()
		{
			Player first = GameStart.StartPlayer();
			Assert.True(first.IsNewProfile);
			first.level = 4;
			int coins = first.Items.Coins.id;
			first.Items.AddItem(coins, 250);
			int coinCount = first.Items.ItemCount(coins);
			EntityData data = EntityDatabase.instance["house"];
			EntityBase built = EntityBase.Create(data, new Vector3(3f, 0f, 5f), null, first.Entities);
			Engine.Step(0.02f);
			first.Save();
			Object.DestroyImmediate(first.gameObject);

			Player second = GameStart.StartPlayer();
			Assert.False(second.IsNewProfile);
			Assert.Equal(4, second.level);
			Assert.Equal(coinCount, second.Items.ItemCount(coins));
			EntityBase loaded = second.Entities.GetEntityByID(built.ID);
			Assert.NotNull(loaded);
			Assert.Same(data, loaded.EntityData);
			Assert.Equal(new Vector3(3f, 0f, 5f), loaded.ViewObjectPosition);
			Assert.Same(second, loaded.Player);
		}

		[Fact]
		public void ACanSaveVetoBlocksASave()
		{
			Player player = GameStart.StartPlayer();
			player.level = 2;
			player.Save();
			string saved = PlayerPrefs.GetString("data_0");
			Assert.False(string.IsNullOrEmpty(saved));

			Player.CanSaveDelegate veto = delegate(ref bool _canSave) { _canSave = false; };
			Player.CanSave += veto;
			try
			{
				player.level = 7;
				player.Save();
			}
			finally
			{
				Player.CanSave -= veto;
			}
			Assert.Equal(saved, PlayerPrefs.GetString("data_0"));

			Object.DestroyImmediate(player.gameObject);
			Assert.Equal(2, GameStart.StartPlayer().level);
		}

		[Fact]
		public void ADamagedFirstSlotLoadsFromTheNextSlot()
		{
			Player first = GameStart.StartPlayer();
			first.level = 3;
			first.Save();
			Object.DestroyImmediate(first.gameObject);

			// The first load of a session copies slot 0 down into slot 1.
			Player second = GameStart.StartPlayer();
			Assert.Equal(PlayerPrefs.GetString("data_0"), PlayerPrefs.GetString("data_1"));
			Object.DestroyImmediate(second.gameObject);

			PlayerPrefs.SetString("data_0", "damaged");
			Player third = GameStart.StartPlayer();
			Assert.False(third.IsNewProfile);
			Assert.Equal(3, third.level);
		}

		[Fact]
		public void TheServerCheckReportsANewerProfileUploadedThere()
		{
			string address = ServerConfig.uServer;
			using (ProfileServer server = new ProfileServer())
			{
				ServerConfig.uServer = server.Url;
				try
				{
					Player first = GameStart.StartPlayer();
					Assert.Null(AskServer(first));
					first.level = 6;
					first.Save();
					Object.DestroyImmediate(first.gameObject);

					// Signed in, the first load of the session uploads the profile.
					SignIn("player-6");
					Player second = GameStart.StartPlayer();
					Player.CloudInfo info = WaitForUpload(second);
					Assert.Equal(6, info.Level);
					Object.DestroyImmediate(second.gameObject);

					// The same account on a device without that save: a new profile, then the sign-in.
					GameStart.NewDevice();
					Player device = GameStart.StartPlayer();
					Assert.True(device.IsNewProfile);
					SignIn("player-6");
					info = AskServer(device);
					Assert.NotNull(info);
					Assert.Equal(6, info.Level);
					Assert.True(info.Level > device.level);
					Assert.True(info.SaveTime > DateTime.Now.AddMinutes(-1) && info.SaveTime < DateTime.Now.AddMinutes(1));
				}
				finally
				{
					ServerConfig.uServer = address;
				}
			}
		}

		[Fact]
		public void AFriendsProfileLoadsFromTheServerByUserId()
		{
			string address = ServerConfig.uServer;
			using (ProfileServer server = new ProfileServer())
			{
				ServerConfig.uServer = server.Url;
				try
				{
					// The friend's device: level 5, uploaded on the next start.
					Player friendsOwn = GameStart.StartPlayer();
					friendsOwn.level = 5;
					friendsOwn.Save();
					Object.DestroyImmediate(friendsOwn.gameObject);
					SignIn("friend-5");
					Player uploader = GameStart.StartPlayer();
					Assert.Equal(5, WaitForUpload(uploader).Level);
					Object.DestroyImmediate(uploader.gameObject);

					// This device: its own new town, then a visit.
					GameStart.NewDevice();
					Player home = GameStart.StartPlayer();
					Player friend = Player.Create();
					friend.Load("friend-5");
					GameStart.RunUntil(() => friend.Loaded);

					Assert.Equal(5, friend.level);
					Assert.Equal("friend-5", friend.UserId);
					Assert.Same(friend, Player.Active);
					Assert.Same(home, Player.Current);
					Assert.Equal(1, home.level);
				}
				finally
				{
					ServerConfig.uServer = address;
				}
			}
		}
	}
}
