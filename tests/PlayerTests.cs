using System;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.Networking;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The profile's save and load by the Player of the start's scene, over the game's starts on a device.
	/// </summary>
	[Collection("Engine")]
	public class PlayerTests : IDisposable
	{
		public PlayerTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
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
		public void ACanSaveVetoBlocksASave()
		{
			Player player = GameStart.Scene();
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

			Assert.Equal(2, GameStart.Restart().level);

			// A key subscribed for its load alone gives its stored value when read with a refresh.
			PlayerData.Set("note", 4);
			PlayerData.SerializationSubscribe<int>("note", null, (_player, _note) => { });
			Assert.Equal(4, PlayerData.Get<int>("note", true));
		}

		[Fact]
		public void ADamagedFirstSlotLoadsFromTheNextSlot()
		{
			Player first = GameStart.Scene();
			first.level = 3;
			first.Save();

			// The first load of a session copies slot 0 down into slot 1.
			GameStart.Restart();
			Assert.Equal(PlayerPrefs.GetString("data_0"), PlayerPrefs.GetString("data_1"));

			PlayerPrefs.SetString("data_0", "damaged");
			Player third = GameStart.Restart();
			Assert.False(third.IsNewProfile);
			Assert.Equal(3, third.level);
		}

		[Fact]
		public void TheServerCheckReportsANewerProfileUploadedThereToAnotherDeviceOnly()
		{
			string address = ServerConfig.uServer;
			using (ProfileServer server = new ProfileServer())
			{
				ServerConfig.uServer = server.Url;
				try
				{
					Player first = GameStart.Scene();
					Assert.Null(AskServer(first));
					first.level = 6;
					first.Save();

					// Signed in, the first load of the session uploads the profile.
					SignIn("player-6");
					Player.CloudInfo info = WaitForUpload(GameStart.Restart());
					Assert.Equal(6, info.Level);

					// The next start signs in as the start program does, after the scene: its own upload is not offered to it as a newer save.
					Player again = GameStart.Restart();
					SocialManager.Login();
					Assert.Equal(6, AskServer(again).Level);
					for (int frame = 0; frame < 10; frame++)
						Engine.Step(0.02f);
					Assert.False(Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UIDialog>().IsOpened);

					// The same account on a device without that save: a new profile, then the sign-in.
					Engine.Reset();
					GameStart.NewDevice();
					Player device = GameStart.Scene();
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
	}
}
