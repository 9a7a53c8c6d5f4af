using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Mimenia.SDK.SocialPlatforms
{
	/// <summary>
	/// The player's account on the platform's social service (Facebook in the game). Signed out (player is null) until
	/// Login succeeds; the account's friends load after each sign-in.
	/// </summary>
	public static class SocialManager
	{
		/// <summary>
		/// A friend on the social service: its user id (the id its profile is kept under on the server) and name.
		/// </summary>
		public class SocialData
		{
			public string id;
			public string name;
		}

		public static IUserProfile player { get; private set; }

		public static bool facebookLoggedIn
		{
			get { return player != null; }
		}

		/// <summary>
		/// The signed-in account's friends; empty while signed out.
		/// </summary>
		public static List<SocialData> friends { get; private set; } = new List<SocialData>();

		public static event Action<List<SocialData>> OnFriendsLoaded;

		public static string id
		{
			get { return player != null ? player.id : null; }
		}

		/// <summary>
		/// Raised after every sign-in attempt with its result.
		/// </summary>
		public static event Action<bool> OnLogin;

		public static void Login()
		{
			Social.localUser.Authenticate(delegate(bool _success)
			{
				player = _success ? Social.localUser : null;
				if (OnLogin != null)
				{
					OnLogin(_success);
				}
				LoadFriends();
			});
		}

		/// <summary>
		/// Signs in, then runs _onDone whatever the result.
		/// </summary>
		public static void FacebookLogin(Action _onDone)
		{
			Action<bool> handler = null;
			handler = delegate
			{
				OnLogin -= handler;
				if (_onDone != null)
				{
					_onDone();
				}
			};
			OnLogin += handler;
			Login();
		}

		private static void LoadFriends()
		{
			Social.localUser.LoadFriends(delegate(bool _success)
			{
				List<SocialData> list = new List<SocialData>();
				if (_success && player != null)
				{
					foreach (IUserProfile friend in Social.localUser.friends)
					{
						list.Add(new SocialData { id = friend.id, name = friend.userName });
					}
				}
				friends = list;
				if (OnFriendsLoaded != null)
				{
					OnFriendsLoaded(friends);
				}
			});
		}

		/// <summary>
		/// Invites the account's friends to the game. The social stand-in has no request channel, so the request is
		/// only traced.
		/// </summary>
		public static void AppRequest()
		{
			Debug.Log("AppRequest from " + id);
		}

		/// <summary>
		/// Reminds a friend whose town could not be loaded to come back to the game (traced, as AppRequest).
		/// </summary>
		public static void FacebookPostFriendReminder(string _friendId)
		{
			Debug.Log("Friend reminder from " + id + " to " + _friendId);
		}
	}
}
