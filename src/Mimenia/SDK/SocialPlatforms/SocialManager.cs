using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Mimenia.SDK.SocialPlatforms
{
	/// <summary>
	/// The player's account on the platform's social service. Signed out (player is null) until Login succeeds.
	/// </summary>
	public static class SocialManager
	{
		public static IUserProfile player { get; private set; }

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
			});
		}
	}
}
