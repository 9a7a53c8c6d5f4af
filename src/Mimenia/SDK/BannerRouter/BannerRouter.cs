using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Networking;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Mimenia.SDK.BannerRouter
{
	/// <summary>
	/// Cross-promotion: loads the list of banners and icons of other games, and their pictures, from
	/// the game's server (ServerConfig.uServer + folder), hands them out at random and opens a game's
	/// store page when its banner or icon is clicked.
	/// </summary>
	public class BannerRouter : MonoBehaviour
	{
		public static BannerRouter Instance { get; private set; }

		public static bool IsInitialized { get; private set; }

		public static event Action OnInitialized;

		/// <summary>
		/// The rubies that installing a promoted game gives, shown in the promo window.
		/// </summary>
		public int InstallRewardRubies = 5;

		[SerializeField]
		private string folder = "banners/";

		private readonly List<LoadedFile> files = new List<LoadedFile>();

		private void Awake()
		{
			Instance = this;
			IsInitialized = false;
		}

		private IEnumerator Start()
		{
			var list = new WWW(ServerConfig.uServer + folder + "list.json");
			yield return list;
			if (!string.IsNullOrEmpty(list.error))
			{
				Debug.Log("Banners not loaded: " + list.error);
				yield break;
			}
			foreach (JObject entry in JArray.Parse(list.text))
			{
				var values = new Dictionary<FileParam, string>();
				foreach (FileParam param in Enum.GetValues(typeof(FileParam)))
				{
					values[param] = (string)entry[param.ToString().ToLowerInvariant()] ?? string.Empty;
				}
				var file = new WWW(ServerConfig.uServer + folder + values[FileParam.FILE]);
				yield return file;
				if (string.IsNullOrEmpty(file.error))
				{
					files.Add(new LoadedFile(values, file.bytes));
				}
			}
			IsInitialized = true;
			OnInitialized?.Invoke();
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
				IsInitialized = false;
			}
		}

		public static LoadedFile GetRandomBanner(string _except)
		{
			return GetRandom("banner", _except);
		}

		public static LoadedFile GetRandomIcon(string _except)
		{
			return GetRandom("icon", _except);
		}

		public static LoadedFile FindBanner(string _checksum)
		{
			return Instance == null ? null : Instance.files.Find(f => f.Checksum == _checksum);
		}

		/// <summary>
		/// A random file of the type other than _except; _except itself when it is the only one.
		/// </summary>
		private static LoadedFile GetRandom(string _type, string _except)
		{
			if (Instance == null)
			{
				return null;
			}
			var found = Instance.files.FindAll(f => f.GetValue(FileParam.TYPE) == _type);
			if (found.Count > 1)
			{
				found.RemoveAll(f => f.Checksum == _except);
			}
			return found.Count == 0 ? null : found[UnityEngine.Random.Range(0, found.Count)];
		}

		public static void ClickBanner(LoadedFile _file)
		{
			Click(_file, StatEvent.BANNER_STORE);
		}

		public static void ClickIcon(LoadedFile _file)
		{
			Click(_file, StatEvent.ICON_STORE);
		}

		private static void Click(LoadedFile _file, string _event)
		{
			if (_file == null)
			{
				return;
			}
			Statistics.SetEvent(_event, _file.Checksum);
			Application.OpenURL(_file.GetValue(FileParam.LINK));
		}
	}
}
