// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the platform's sign-in service behind SocialManager.
// The stand-in platform (Local) starts signed out. Local.SignIn(id, name) takes the place of the platform's own
// sign-in screen (a test or the start program calls it); Authenticate then succeeds for that account.
// Local.AddFriend gives the signed-in account a friend, as the platform's friend list would hold it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void LoadFriends(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public class Local : ISocialPlatform
	{
		private class Profile : IUserProfile
		{
			public string id { get; set; }
			public string userName { get; set; }
		}

		private class User : ILocalUser
		{
			public Local Platform;
			public bool authenticated { get; private set; }
			public string id { get { return authenticated ? Platform.accountId : null; } }
			public string userName { get { return authenticated ? Platform.accountName : null; } }
			public IUserProfile[] friends { get; private set; } = new IUserProfile[0];

			public void Authenticate(Action<bool> callback)
			{
				authenticated = Platform.accountId != null;
				if (callback != null)
					callback(authenticated);
			}

			/// <summary>Fills friends with the signed-in account's friends; fails while signed out.</summary>
			public void LoadFriends(Action<bool> callback)
			{
				List<IUserProfile> list;
				if (!authenticated || !Platform.friendsOf.TryGetValue(id, out list))
					list = new List<IUserProfile>();
				friends = list.ToArray();
				if (callback != null)
					callback(authenticated);
			}
		}

		private string accountId;
		private string accountName;
		private readonly Dictionary<string, List<IUserProfile>> friendsOf = new Dictionary<string, List<IUserProfile>>();
		private readonly User user;

		public Local()
		{
			user = new User { Platform = this };
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>The account that the player signs in with, as the platform's sign-in screen would give it.</summary>
		public void SignIn(string _id, string _name)
		{
			accountId = _id;
			accountName = _name;
		}

		/// <summary>Gives the account signed in with SignIn a friend on the platform, as the friend list on the platform would.</summary>
		public void AddFriend(string _id, string _name)
		{
			List<IUserProfile> list;
			if (!friendsOf.TryGetValue(accountId, out list))
				friendsOf[accountId] = list = new List<IUserProfile>();
			if (list.Find(p => p.id == _id) == null)
				list.Add(new Profile { id = _id, userName = _name });
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();

		public static SocialPlatforms.ILocalUser localUser
		{
			get { return Active.localUser; }
		}
	}
}
