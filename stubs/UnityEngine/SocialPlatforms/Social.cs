// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the platform's sign-in service behind SocialManager.
// The stand-in platform (Local) starts signed out. Local.SignIn(id, name) takes the place of the platform's own
// sign-in screen (a test or the start program calls it); Authenticate then succeeds for that account.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public class Local : ISocialPlatform
	{
		private class User : ILocalUser
		{
			public Local Platform;
			public bool authenticated { get; private set; }
			public string id { get { return authenticated ? Platform.accountId : null; } }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = Platform.accountId != null;
				if (callback != null)
					callback(authenticated);
			}
		}

		private string accountId;
		private string accountName;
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
