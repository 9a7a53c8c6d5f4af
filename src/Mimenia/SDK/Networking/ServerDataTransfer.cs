using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;

namespace Mimenia.SDK.Networking
{
	/// <summary>
	/// Moves profiles between PlayerPrefs, the server and the loaded-profile cache through zipLoader.
	/// A profile that loads is cached under its key (the save key or a user id) until the next load of that key;
	/// a load that fails leaves nothing cached under it.
	/// </summary>
	public static class ServerDataTransfer
	{
		private static readonly Dictionary<string, Dictionary<string, string>> cached = new Dictionary<string, Dictionary<string, string>>();

		/// <summary>
		/// Id of the last profile that getDataFromServer received; null if it received none.
		/// </summary>
		public static string lastUID;

		/// <summary>
		/// The id under which this device's profile is kept on the server: the signed-in account.
		/// </summary>
		public static string UIDatServer
		{
			get { return SocialManager.id; }
		}

		public static WWWForm makeRequest(ServerModeName _mode, MessageArgs _args)
		{
			WWWForm form = new WWWForm();
			form.AddField("action", _mode.ToString());
			if (_args != null)
			{
				foreach (KeyValuePair<StoreParamName, string> arg in _args)
				{
					form.AddField(arg.Key.ToString().ToLowerInvariant(), arg.Value ?? string.Empty);
				}
			}
			return form;
		}

		public static Dictionary<string, string> GetCachedString(string _key)
		{
			Dictionary<string, string> data;
			return cached.TryGetValue(_key, out data) ? data : null;
		}

		public static string getCachedString(string _key, string _name)
		{
			Dictionary<string, string> data = GetCachedString(_key);
			string value;
			return data != null && data.TryGetValue(_name, out value) ? value : null;
		}

		public static bool getDataFromPref(string _id, string _prefKey, string _fileName)
		{
			cached.Remove(_id);
			zipLoader loader = new zipLoader();
			Dictionary<string, string> data = loader.loadFromPref(_id, _prefKey, _fileName);
			if (!loader.doneNorm || data.Count == 0)
			{
				return false;
			}
			cached[_id] = new Dictionary<string, string>(data);
			return true;
		}

		public static void SaveDataOnPref(string _id, Dictionary<string, string> _data, string _prefKey)
		{
			new zipLoader().saveToPref(_id, _data, _prefKey);
		}

		public static IEnumerator getDataFromServer(string _userID)
		{
			cached.Remove(_userID);
			zipLoader loader = new zipLoader();
			yield return loader.Load(ServerConfig.uServer + ServerConfig.uProfile, _userID);
			lastUID = null;
			if (loader.doneNorm && loader.loaded.Count > 0)
			{
				cached[_userID] = new Dictionary<string, string>(loader.loaded);
				lastUID = _userID;
			}
			else if (!string.IsNullOrEmpty(loader.errorText))
			{
				Debug.LogError("Profile download failed: " + loader.errorText);
			}
		}

		public static IEnumerator SaveDataOnServer(string _userID, Dictionary<string, string> _data, MessageArgs _args)
		{
			zipLoader loader = new zipLoader();
			yield return loader.save(ServerConfig.uServer + ServerConfig.uProfile, _userID, _data, _args);
			if (!loader.doneNorm)
			{
				Debug.LogError("Profile upload failed: " + loader.errorText);
			}
		}
	}
}
