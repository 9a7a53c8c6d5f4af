using System;
using System.Linq;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Networking;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// Friend visits from the main interface: the friends window lists the signed-in account's friends, and a tap on one
	/// visits the friend's town loaded from the server stand-in; the home button returns.
	/// </summary>
	[Collection("Engine")]
	public class FriendsTests : IDisposable
	{
		public FriendsTests()
		{
			Engine.Reset();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void ASignedInPlayerVisitsAFriendsTownAndReturnsHome()
		{
			string address = ServerConfig.uServer;
			using (ProfileServer server = new ProfileServer())
			{
				ServerConfig.uServer = server.Url;
				try
				{
					// The friend's device: a level 5 town, uploaded by a signed-in start.
					GameStart.NewDevice();
					Player friendsOwn = GameStart.Scene();
					friendsOwn.level = 5;
					friendsOwn.Save();
					((Local)Social.Active).SignIn("friend-5", "Bob");
					SocialManager.Login();
					Player uploader = GameStart.Restart();
					Player.CloudInfo info = null;
					GameStart.RunUntil(() =>
					{
						uploader.CheckUploadedProfile(_info => info = _info);
						return info != null;
					});

					// This device: a level 3 town, signed in with an account that has Bob as a friend.
					Engine.Reset();
					GameStart.NewDevice();
					Player home = GameStart.Scene();
					home.level = 3;
					EntityBase house = home.Entities.GetEntity("house");
					int views = home.Entities.GetEntities(e => !e.IsTemporary && e.ViewObject != null).Count;
					var hud = HUD.instance;
					var homeButton = hud.transform.Find("homeButton").gameObject;
					Assert.False(homeButton.activeSelf);
					var window = GUIManager.Instance.GetWindow<UIFriendsInterface>();
					// The login button stands in a row of its own, which the window hides once signed in.
					var row = window.transform.Find("loginRow").gameObject;
					hud.transform.Find("friendsButton").GetComponent<Button>().onClick.Invoke();
					Assert.True(window.IsOpened);
					Assert.Empty(window.GetComponentsInChildren<FriendsIcon>());
					((Local)Social.Active).SignIn("ann-3", "Ann");
					((Local)Social.Active).AddFriend("friend-5", "Bob");
					SocialManager.Login();
					Assert.False(row.activeSelf);

					FriendsIcon icon = window.GetComponentsInChildren<FriendsIcon>().Single();
					Assert.Equal("Bob", icon.GetComponentInChildren<Text>().text);
					icon.GetComponentInChildren<Button>().onClick.Invoke();
					GameStart.RunUntil(() => Player.Active != home && Player.Active.Loaded);
					// The visit ends a few frames after Loaded; until then the way home is refused.
					for (int frame = 0; frame < 5; frame++)
						Engine.Step(0.02f);
					Assert.Equal(5, Player.Active.level);
					Assert.Equal("friend-5", Player.Active.UserId);
					Assert.Same(home, Player.Current);
					Assert.False(window.IsOpened);
					// Only the friend's town shows and answers taps, where the home town has its own house too.
					Assert.All(home.Entities.GetEntities(e => e.ViewObject != null), e => Assert.False(e.ViewGameObject.activeInHierarchy));
					GameStart.Tap(house.ViewObjectWorldPosition + Vector3.up * 0.5f);
					Assert.Same(Player.Active, Map.instance.Selected.data.Entity.Player);

					hud.transform.Find("homeButton").GetComponent<Button>().onClick.Invoke();
					GameStart.RunUntil(() => Player.Active == home && home.Loaded);
					Assert.Equal(3, home.level);
					for (int frame = 0; frame < 5; frame++)
						Engine.Step(0.02f);
					Assert.False(homeButton.activeSelf);
					// Home comes back whole, and shows again.
					Assert.Equal(views, home.Entities.GetEntities(e => !e.IsTemporary && e.ViewObject != null).Count);
					Assert.All(home.Entities.GetEntities(e => e.ViewObject != null), e => Assert.True(e.ViewGameObject.activeInHierarchy));
				}
				finally
				{
					ServerConfig.uServer = address;
				}
			}
		}
	}
}
