/*
 * Keeps one player's saved state as a set of PlayerStored components, each on its own child
 * object, and moves that state between those components, three PlayerPrefs slots and a server. A
 * static constructor finds the stored-component types by reflection. Awake and OnValidate attach
 * those components, and the first Player to wake becomes Current, starts autosaving and loads.
 * Loading is a pair of coroutines: the outer one picks a source, and the inner one parses header
 * keys, deserializes each component, then raises OnBeforeLoad, OnLoaded, OnAfterLoaded and
 * OnVersionChanged in that order, yielding frames between stages. Save serializes the components
 * into the static param dictionary, which loading also fills, and writes it to slot data_0, unless
 * a CanSave handler vetoes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Quests;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK
{
	[ExecuteInEditMode]
	public class Player : MonoBehaviour
	{
		/// <summary>
		/// Result of checkUploadedProfile: the level the server reports and the server's save time
		/// shifted onto the local clock.
		/// </summary>
		public class CloudInfo
		{
			public int Level;
			public DateTime SaveTime;
		}

		/// <summary>
		/// Each handler receives the value left by the previous one, so setting it true would undo
		/// an earlier veto; OnCanSave keeps a veto by ANDing into the flag.
		/// </summary>
		public delegate void CanSaveDelegate(ref bool _canSave);

		/// <summary>
		/// Seconds the Autosave loop waits between saves (3 minutes).
		/// </summary>
		private const float AutosaveInterval = 180f;

		/// <summary>
		/// Backing field for Active; Awake writes it directly, which raises no OnActiveChanged.
		/// </summary>
		private static Player _active;

		/// <summary>
		/// Set by doLoad: true when at least one day-change boundary has passed since the loaded
		/// save, or when the profile has no "last" value.
		/// </summary>
		[NonSerialized]
		public bool IsDateChanged;

		[NonSerialized]
		public bool IsDaily;

		/// <summary>
		/// Whole days counted from the day-change boundary; doLoad sets it only when the profile
		/// has a "last" value, otherwise the previous value stays.
		/// </summary>
		[NonSerialized]
		public int OfflineDaysCount;

		[Tooltip("Уровень, с которого доступны ФБ и друзья")]
		[SerializeField]
		private int fbLevel = 6;

		/// <summary>
		/// Save time read from the loaded profile's "last" key; IsTimeReachedOffline counts from
		/// it.
		/// </summary>
		public DateTime LastSave;

		/// <summary>
		/// Set to now by doLoad and after each completed Save; IsTimeReachedNow counts from it.
		/// </summary>
		public DateTime LastSaveUpdated;

		/// <summary>
		/// doLoad writes this field, not the level property, so loading raises no level-up events.
		/// </summary>
		[HideInEditor]
		[SerializeField]
		private int _level = 1;

		[HideInPlay]
		[Tooltip("Для дебага. Начальный уровень игрока")]
		public int LevelDefault = 1;

		/// <summary>
		/// doLoad keeps per-component data in an array indexed by position in this list, so its
		/// order must not change between its passes.
		/// </summary>
		private readonly List<PlayerStored> Components = new List<PlayerStored>();

		/// <summary>
		/// Caches child transforms by name so GetFolder searches the hierarchy only once per name.
		/// </summary>
		private readonly Dictionary<string, Transform> folders = new Dictionary<string, Transform>();

		/// <summary>
		/// Every subtype that is not a PlayerStoredOptional; CheckComponents makes sure each one is
		/// attached.
		/// </summary>
		private static readonly List<Type> SerializersForced;

		/// <summary>
		/// Every PlayerStored subtype found; CheckComponents removes attached components of any
		/// other type.
		/// </summary>
		private static readonly List<Type> Serializers;

		/// <summary>
		/// Entity ids to flag as new: UpdateNewsList adds them on level-up and RemoveFromNews drops
		/// them.
		/// </summary>
		[SerializeField]
		[Id(typeof(EntityDatabase))]
		private List<int> NewBuildingList = new List<int>();

		/// <summary>
		/// Hour at which a new day starts for the daily and offline-day checks.
		/// </summary>
		private const int DateChangeHour = 5;

		/// <summary>
		/// Id passed to the last doLoad; it is null for the local profile, which makes UserId fall
		/// back to other sources.
		/// </summary>
		private string userID;

		private string _IMEI;

		/// <summary>
		/// While this timer is non-null, OnCanSave vetoes every non-forced save; OnLoad cancels it.
		/// </summary>
		private static Coroutine saveTimeout;

		/// <summary>
		/// Parent transform shared by all Player objects; it is taken from the first player's
		/// parent in Awake.
		/// </summary>
		private static Transform Group;

		public GameObject PlayerPrefab;

		public static bool IsQuitting = false;

		/// <summary>
		/// Equals the literal key that the load and save code use for the local profile.
		/// </summary>
		public const string Sole = "CityBuilderFile";

		[HideInInspector]
		public Transform Transform;

		[HideInInspector]
		[NotNull]
		public EntitiesController Entities;

		[HideInInspector]
		[NotNull]
		public PlayerItems Items;

		[HideInInspector]
		[NotNull]
		public QuestManagerCitizen CitizenQuests;

		[HideInInspector]
		[NotNull]
		public QuestManagerTrain TrainQuests;

		[NotNull]
		[HideInInspector]
		public AchievementManager Achievements;

		[NotNull]
		[HideInInspector]
		public Population Population;

		[NotNull]
		[HideInInspector]
		public ClickerSavedata Clickers;

		[NotNull]
		[HideInInspector]
		public CBQuestManager Quests;

		[HideInInspector]
		[NotNull]
		public PlayerValue LifeTimeValue;

		/// <summary>
		/// Static, so all Player instances share it. It holds the last serialized values and, for
		/// Current, every key of the loaded data. Save writes it whole, so loaded keys that no
		/// component rewrites carry over into the next save.
		/// </summary>
		private static Dictionary<string, string> param = new Dictionary<string, string>();

		/// <summary>
		/// Slots data_0 to data_2, with data_0 the newest; the loops in doLoad, TryFix and Delete
		/// use literal indexes that match this count of 3.
		/// </summary>
		public const int SavesCount = 3;

		/// <summary>
		/// The first Player to run Awake; only it autosaves, saves and copies loaded data into
		/// param.
		/// </summary>
		public static Player Current { get; private set; }

		/// <summary>
		/// The setter raises OnActiveChanged only when the reference changes; each load makes the
		/// loading player active.
		/// </summary>
		public static Player Active
		{
			get
			{
				return _active;
			}
			set
			{
				if (!(_active == value))
				{
					_active = value;
					Extensions.Execute(Player.OnActiveChanged, _active);
				}
			}
		}

		public bool Loaded { get; private set; }

		/// <summary>
		/// Both members read Current, not the instance they are reached from.
		/// </summary>
		public static int FBLevel
		{
			get
			{
				return Current.fbLevel;
			}
		}

		public static bool FBAvailible
		{
			get
			{
				return Current.fbLevel <= Current.level;
			}
		}

		public static GameVersion VersionCurrent
		{
			get
			{
				return GameVersion.Current;
			}
		}

		public GameVersion VersionLoaded { get; private set; }

		/// <summary>
		/// True only when the running version is newer than the loaded one; a loaded version newer
		/// than the running one does not count.
		/// </summary>
		public bool IsVersionChanged
		{
			get
			{
				return VersionCurrent > VersionLoaded;
			}
		}

		public bool IsDateChangedNow
		{
			get
			{
				return IsTimeReachedNow(DateChangeHour);
			}
		}

		/// <summary>
		/// Builds the boundary at the given hour on the date of LastSaveUpdated, and adds a day
		/// when the save came before that hour. Example with hour 5: a save at 03:00 gives elapsed
		/// = now − 05:00 + 24h, which reaches 1 day at 05:00 that same day; a save at 07:00 reaches
		/// it at 05:00 the next day. Any exception counts as reached.
		/// </summary>
		public bool IsTimeReachedNow(int hour)
		{
			try
			{
				float days = (float)(DateTime.Now - new DateTime(LastSaveUpdated.Year, LastSaveUpdated.Month, LastSaveUpdated.Day, hour, 0, 0) + new TimeSpan((LastSaveUpdated.Hour >= hour) ? 0 : 1, 0, 0, 0)).TotalDays;
				return days >= 1f;
			}
			catch (Exception ex)
			{
				Debug.LogError("IsTimeReachedNow Error! " + ex);
				return true;
			}
		}

		/// <summary>
		/// Same counting as IsTimeReachedNow, but starting from LastSave.
		/// </summary>
		public bool IsTimeReachedOffline(int hour)
		{
			try
			{
				float days = (float)(DateTime.Now - new DateTime(LastSave.Year, LastSave.Month, LastSave.Day, hour, 0, 0) + new TimeSpan((LastSave.Hour >= hour) ? 0 : 1, 0, 0, 0)).TotalDays;
				return days >= 1f;
			}
			catch (Exception ex)
			{
				Debug.LogError("IsTimeReachedOffline Error! " + ex);
				return true;
			}
		}

		public bool IsNewProfile { get; private set; }

		/// <summary>
		/// Only an increase raises OnLevelUp and hooks WaitForLvlUp. Removing the handler before
		/// adding it keeps a single subscription across repeated level-ups. Lowering the level just
		/// stores the value.
		/// </summary>
		public int level
		{
			get
			{
				return _level;
			}
			set
			{
				if (value > _level)
				{
					_level = value;
					UIItemCountSlider.OnAnimationEnd -= WaitForLvlUp;
					UIItemCountSlider.OnAnimationEnd += WaitForLvlUp;
					if (Player.OnLevelUp != null)
					{
						Player.OnLevelUp(this);
					}
				}
				else
				{
					_level = value;
				}
			}
		}

		public static event CanSaveDelegate CanSave;

		public static event Action<Player, bool> OnBeforeLoad;

		public static event Action<Player, bool> OnLoaded;

		public static event Action<Player, bool> OnAfterLoaded;

		public static event Action<Player, GameVersion> OnVersionChanged;

		public static event Action<Player> OnSaved;

		public static event Action<Player> OnLevelUp;

		public static event Action<Player> OnLevelUpAnimation;

		public static event Action<Player> OnActiveChanged;

		public static event Action NewBuildingListUpdate;

		/// <summary>
		/// Current subscribes this to PlayerExperience.LevelUpEvent in Awake. It adds the ids from
		/// GetNews for the new level, skipping ids already listed, then notifies listeners.
		/// </summary>
		private void UpdateNewsList()
		{
			EntityDatabase.NewsReport news = EntityDatabase.GetNews(level);
			foreach (EntityDatabase.NewsReport.EntityCapacity increasedCapacity in news.IncreasedCapacity)
			{
				if (!NewBuildingList.Contains(increasedCapacity.Entity.id))
				{
					NewBuildingList.Add(increasedCapacity.Entity.id);
				}
			}
			foreach (EntityData newEntity in news.NewEntities)
			{
				if (!NewBuildingList.Contains(newEntity.id))
				{
					NewBuildingList.Add(newEntity.id);
				}
			}
			if (NewBuildingListUpdate != null)
			{
				NewBuildingListUpdate();
			}
		}

		public void RemoveFromNews(List<int> shown)
		{
			NewBuildingList.RemoveAll((int i) => shown.Contains(i));
			if (NewBuildingListUpdate != null)
			{
				NewBuildingListUpdate();
			}
		}

		/// <summary>
		/// Each entry of tabContent that is listed counts once, so a repeated id in tabContent
		/// counts each time it appears.
		/// </summary>
		public int NewsInList(List<int> tabContent)
		{
			int result = 0;
			foreach (int i in tabContent)
			{
				if (NewBuildingList.Contains(i))
				{
					result++;
				}
			}
			return result;
		}

		public bool IsNewBuilding(int id)
		{
			return NewBuildingList.Contains(id);
		}

		/// <summary>
		/// Precedence: the id given to the last doLoad, then SocialManager.id when it is not empty,
		/// then IMEI.
		/// </summary>
		public string UserId
		{
			get
			{
				if (userID != null)
				{
					return userID;
				}
				if (!string.IsNullOrEmpty(SocialManager.id))
				{
					return SocialManager.id;
				}
				return IMEI;
			}
		}

		/// <summary>
		/// Cached after the first native read; doLoad replaces the cache with the profile's "imei"
		/// value or null, and null makes the next read call NativeTools again.
		/// </summary>
		public string IMEI
		{
			get
			{
				if (_IMEI != null)
				{
					return _IMEI;
				}
				_IMEI = NativeTools.IMEI;
				return _IMEI;
			}
		}

		/// <summary>
		/// Walks the copy backwards so RemoveAt never skips an element, then subscribes the static
		/// save-gating handlers once.
		/// </summary>
		static Player()
		{
			Serializers = ScriptInfo.Get(typeof(PlayerStored), false).Subtypes;
			SerializersForced = new List<Type>(Serializers);
			for (int i = SerializersForced.Count - 1; i >= 0; i--)
			{
				if (typeof(PlayerStoredOptional).IsAssignableFrom(SerializersForced[i]))
				{
					SerializersForced.RemoveAt(i);
				}
			}
			Player.CanSave += OnCanSave;
			Player.OnLoaded += OnLoad;
		}

		public bool IsCurrent()
		{
			return object.ReferenceEquals(this, Current);
		}

		/// <summary>
		/// Cancels a pending save timeout, so a profile that just loaded can save at once.
		/// </summary>
		private static void OnLoad(Player _player, bool _b)
		{
			if (saveTimeout != null)
			{
				Current.StopCoroutine(saveTimeout);
				saveTimeout = null;
			}
		}

		/// <summary>
		/// Starts a 0.1 s timer on Current; until it clears saveTimeout, OnCanSave vetoes saves.
		/// </summary>
		private static void OnSave(Player _player)
		{
			saveTimeout = Current.CallTimeout(delegate
			{
				saveTimeout = null;
			}, 0.1f);
		}

		private static void OnCanSave(ref bool _canSave)
		{
			_canSave = _canSave && saveTimeout == null;
		}

		/// <summary>
		/// Reacts only when the experience item's animation ends, and then unsubscribes itself, so
		/// OnLevelUpAnimation fires once per hook.
		/// </summary>
		private void WaitForLvlUp(Item _item)
		{
			if (_item.id == Current.Items.Experience.id)
			{
				if (Player.OnLevelUpAnimation != null)
				{
					Player.OnLevelUpAnimation(this);
				}
				UIItemCountSlider.OnAnimationEnd -= WaitForLvlUp;
			}
		}

		/// <summary>
		/// Drops components whose type is no longer a known subtype, then attaches any required
		/// type that is missing.
		/// </summary>
		private void CheckComponents()
		{
			// i is decremented after a removal because RemoveComponent shrinks Components, and
			// the next element has shifted into the current index.
			for (int i = 0; i < Components.Count; i++)
			{
				Type type = Components[i].GetType();
				if (!Serializers.Contains(type))
				{
					RemoveComponent(type);
					i--;
				}
			}
			foreach (Type item in SerializersForced)
			{
				AddComponent(item);
			}
		}

		/// <summary>
		/// Returns the first component assignable to T, so subclasses match; the Type overload
		/// below matches the exact type only.
		/// </summary>
		public T GetComponent<T>()
		{
			return Components.Find((PlayerStored _t) => _t is T).Cast<T>();
		}

		public PlayerStored GetComponent(Type _type)
		{
			return Components.Find((PlayerStored _t) => _t.GetType() == _type);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>(Components.Count);
			foreach (PlayerStored component in Components)
			{
				if (component is T)
				{
					list.Add(component.Cast<T>());
				}
			}
			return list.ToArray();
		}

		private TComponent AddComponent<TComponent>() where TComponent : PlayerStored
		{
			return (TComponent)AddComponent(typeof(TComponent));
		}

		/// <summary>
		/// Reads the static NameFull, including inherited values through FlattenHierarchy, and uses
		/// it as the folder name. It reuses a component already on that folder before adding one.
		/// Null or abstract types give null, and a component is registered only once.
		/// </summary>
		private PlayerStored AddComponent(Type _type)
		{
			if (_type == null || _type.IsAbstract)
			{
				return null;
			}
			string nameFull = _type.GetStaticFieldValue<string>("NameFull", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
			Transform folder = GetFolder(nameFull);
			PlayerStored playerStored = (PlayerStored)(folder.gameObject.GetComponent(_type) ?? folder.gameObject.AddComponent(_type));
			if (playerStored == null)
			{
				return null;
			}
			playerStored.Player = this;
			if (!Components.Contains(playerStored))
			{
				Components.Add(playerStored);
			}
			return playerStored;
		}

		/// <summary>
		/// Removes the folder named after the type's Name.
		/// </summary>
		private void RemoveComponent(Type _type)
		{
			PlayerStored component = GetComponent(_type);
			Components.Remove(component);
			RemoveFolder(_type.Name);
		}

		/// <summary>
		/// Clones Current's prefab when there is one, otherwise builds a bare GameObject, and
		/// parents the result under Group. Awake runs during creation, so the new player becomes
		/// Current only if none exists.
		/// </summary>
		public static Player Create()
		{
			Player player;
			if (Current == null || Current.PlayerPrefab == null)
			{
				player = new GameObject().AddComponent<Player>();
			}
			else
			{
				player = UnityEngine.Object.Instantiate(Current.PlayerPrefab).GetComponent<Player>();
			}
			player.Transform.SetParent(Group);
			return player;
		}

		/// <summary>
		/// Components must be attached by OnValidate before Load reads them.
		/// </summary>
		private void Awake()
		{
			if (Current == null)
			{
				Current = this;
			}
			if (_active == null)
			{
				_active = this;
			}
			Transform = base.transform;
			if (Group == null)
			{
				Group = Transform.parent;
			}
			OnValidate();
			base.gameObject.transform.SetParent(Group, false);
			if (IsCurrent())
			{
				AutosaveBegin();
				Load(null, true);
				PlayerExperience.LevelUpEvent += UpdateNewsList;
			}
		}

		/// <summary>
		/// Also runs in the editor through ExecuteInEditMode. It collects PlayerStored components
		/// on direct children, then makes sure each of the nine fixed components exists and caches
		/// it.
		/// </summary>
		private void OnValidate()
		{
			Transform = base.transform;
			CheckComponents();
			foreach (Transform item in Transform)
			{
				PlayerStored playerStored = item.GetComponent<PlayerStored>();
				if (playerStored != null)
				{
					playerStored.Player = this;
					if (!Components.Contains(playerStored))
					{
						Components.Add(playerStored);
					}
				}
			}
			Entities = AddComponent<EntitiesController>();
			Items = AddComponent<PlayerItems>();
			Achievements = AddComponent<AchievementManager>();
			Clickers = AddComponent<ClickerSavedata>();
			Quests = AddComponent<CBQuestManager>();
			Population = AddComponent<Population>();
			LifeTimeValue = AddComponent<PlayerValue>();
			CitizenQuests = AddComponent<QuestManagerCitizen>();
			TrainQuests = AddComponent<QuestManagerTrain>();
		}

		/// <summary>
		/// Each component gets its activation callback before its enabled flag changes.
		/// </summary>
		public void SetEnabled(bool _isEnabled)
		{
			foreach (PlayerStored component in Components)
			{
				if (_isEnabled)
				{
					component.OnActivated();
				}
				else
				{
					component.OnDeactivated();
				}
				component.enabled = _isEnabled;
			}
		}

		/// <summary>
		/// Searches for a child of that name, creates one if there is none, and caches it under
		/// that name.
		/// </summary>
		public Transform GetFolder(string _name)
		{
			Transform transform;
			if (!folders.TryGetValue(_name, out transform))
			{
				transform = Transform.Find(_name);
				if (transform == null)
				{
					transform = new GameObject(_name).transform;
				}
				transform.SetParent(Transform, false);
				folders.Add(_name, transform);
			}
			return transform;
		}

		private void RemoveFolder(string _name)
		{
			// DestroyImmediate also works in edit mode, where Destroy is not allowed.
			UnityEngine.Object.DestroyImmediate(GetFolder(_name).gameObject);
			folders.Remove(_name);
		}

		private void OnApplicationQuit()
		{
			IsQuitting = true;
			Save();
		}

		/// <summary>
		/// Saves on both pause and resume; autosave stops while paused and restarts on resume.
		/// </summary>
		private void OnApplicationPause(bool _isPaused)
		{
			if (!Application.isPlaying)
			{
				return;
			}
			Save();
			if (IsCurrent())
			{
				if (_isPaused)
				{
					AutosaveStop();
				}
				else
				{
					AutosaveBegin();
				}
			}
		}

		private void AutosaveBegin()
		{
			if (IsCurrent())
			{
				// Stopping first keeps a restart from running two loops; the coroutine is started
				// by name so it can be stopped by name.
				StopCoroutine("Autosave");
				StartCoroutine("Autosave");
			}
		}

		private void AutosaveStop()
		{
			if (IsCurrent())
			{
				StopCoroutine("Autosave");
			}
		}

		private IEnumerator Autosave()
		{
			while (true)
			{
				yield return new WaitForSeconds(AutosaveInterval);
				Save();
			}
		}

		public Coroutine CheckUploadedProfile(Action<CloudInfo> _onComplete)
		{
			return this.StartCoroutine(checkUploadedProfile(_onComplete));
		}

		/// <summary>
		/// Expects a reply of the form "serverSeconds:saveSeconds:level"; fewer than three parts,
		/// or any part that does not parse, gives the callback null.
		/// </summary>
		private IEnumerator checkUploadedProfile(Action<CloudInfo> _onComplete)
		{
			string req = ServerConfig.uServer + ServerConfig.uProfile;
			ServerModeName mode = ServerModeName.ProfileExistLoad;
			MessageArgs args = new MessageArgs
			{
				{
					StoreParamName.Mode,
					UserId
				}
			};
			WWW www = new WWW(req, ServerDataTransfer.makeRequest(mode, args));
			yield return www;
			string[] parts = www.text.Split(':');
			int serverSeconds;
			int saveSeconds;
			int level;
			if (parts.Length > 2 && int.TryParse(parts[0], out serverSeconds) && int.TryParse(parts[1], out saveSeconds) && int.TryParse(parts[2], out level))
			{
				DateTime serverTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(serverSeconds);
				DateTime saveTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(saveSeconds);
				CloudInfo cloudInfo = new CloudInfo();
				cloudInfo.Level = level;
				// Shifts by the gap between local and server clocks. Example: the server reads
				// 12:00 and local time is 15:00, so a save at 11:00 becomes 14:00.
				cloudInfo.SaveTime = saveTime + (DateTime.Now - serverTime);
				Extensions.Execute(_onComplete, cloudInfo);
				yield break;
			}
			Extensions.Execute(_onComplete, null);
		}

		public Coroutine Load(string _userID = null, bool _loadDefaultOnError = false)
		{
			return this.StartCoroutine(doLoad(_userID, _loadDefaultOnError));
		}

		public Coroutine Load(Dictionary<string, string> _data, string _userID = null)
		{
			return this.StartCoroutine(doLoad(_data, _userID));
		}

		/// <summary>
		/// Zips the shared param dictionary together with pID.
		/// </summary>
		public byte[] ToByte(string pID)
		{
			zipLoader zipLoader = new zipLoader();
			return zipLoader.getZip(pID, param);
		}

		/// <summary>
		/// True when any slot key exists, even one that Delete emptied.
		/// </summary>
		public static bool HaveSaves
		{
			get
			{
				for (int i = 0; i < SavesCount; i++)
				{
					if (PlayerPrefs.HasKey("data_" + i))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// A null _data means a new profile; every header key is read through GetOrDefault.
		/// </summary>
		private IEnumerator doLoad(Dictionary<string, string> _data, string _userID = null)
		{
			userID = _userID;
			string saveKey = _userID ?? "CityBuilderFile";
			// True only for a local load made before any load has succeeded.
			bool firstLoad = !Loaded && _userID == null;
			Loaded = false;
			VersionLoaded = VersionCurrent;
			bool gotProfile = _data != null;
			Active = this;
			Extensions.Execute(Player.OnBeforeLoad, this, firstLoad);
			yield return null;
			IsNewProfile = !gotProfile;
			string value = _data.GetOrDefault("lvl", null);
			_level = ((!string.IsNullOrEmpty(value)) ? int.Parse(value) : LevelDefault);
			value = _data.GetOrDefault("time", null);
			if (!string.IsNullOrEmpty(value))
			{
				Clocks.totalTimeInGame = long.Parse(value);
			}
			value = _data.GetOrDefault("ver", null);
			if (!string.IsNullOrEmpty(value))
			{
				VersionLoaded = new GameVersion(value);
			}
			else
			{
				// A local profile without "ver" is treated as version 1.0 so version-change
				// handlers run; a new or server profile takes the running version.
				VersionLoaded = ((gotProfile && _userID == null) ? new GameVersion(1, 0) : VersionCurrent);
			}
			value = _data.GetOrDefault("imei", null);
			_IMEI = ((!string.IsNullOrEmpty(value)) ? value : null);
			value = _data.GetOrDefault("last", null);
			LastSaveUpdated = DateTime.Now;
			if (!string.IsNullOrEmpty(value))
			{
				LastSave = DateTime.FromBinary(value.Cast(DateTime.Now.ToBinary()));
				float daysSinceSave;
				try
				{
					// Same counting as IsTimeReachedNow. On error, 1.1 days makes the date changed
					// and daily, with one offline day.
					daysSinceSave = (float)(LastSaveUpdated - new DateTime(LastSave.Year, LastSave.Month, LastSave.Day, DateChangeHour, 0, 0) + new TimeSpan((LastSave.Hour >= DateChangeHour) ? 0 : 1, 0, 0, 0)).TotalDays;
				}
				catch (Exception ex)
				{
					Debug.LogError("Date Parse Error! " + ex);
					daysSinceSave = 1.1f;
				}
				IsDateChanged = daysSinceSave >= 1f;
				// Example: 1.5 days gives changed, daily and 1 offline day; 2.3 days gives
				// changed, not daily and 2 offline days.
				IsDaily = daysSinceSave < 2f;
				OfflineDaysCount = Mathf.FloorToInt(daysSinceSave);
				if (daysSinceSave < 0f && _userID == null)
				{
					Debug.LogError("Clock is going backward. Probably a cheater");
				}
			}
			else
			{
				LastSave = DateTime.Now;
				IsDateChanged = true;
				IsDaily = false;
			}
			string errorMessages = string.Empty;
			// The first pass reads each component's cached string for BeforeDeserialize; the
			// second pass reads from _data for Deserialize. An exception in either pass is
			// collected, not thrown.
			JsonObject[] parsedProfile = new JsonObject[Components.Count];
			for (int i = Components.Count - 1; i >= 0; i--)
			{
				string nameShort = Components[i].GetNameShort();
				JsonObject jsonObject = null;
				value = ServerDataTransfer.getCachedString(saveKey, nameShort);
				if (!string.IsNullOrEmpty(value))
				{
					jsonObject = JsonObject.FromJson(value);
				}
				parsedProfile[i] = jsonObject;
			}
			for (int i = 0; i < Components.Count; i++)
			{
				PlayerStored playerStored = Components[i];
				try
				{
					playerStored.BeforeDeserialize(parsedProfile[i]);
				}
				catch (Exception ex)
				{
					string errorPrefix = "BeforeDeserialization error for component " + playerStored.GetNameFull() + ": ";
					try
					{
						errorMessages = errorMessages + errorPrefix + ex + "\n";
					}
					catch
					{
						Debug.LogError(errorPrefix + "Failed to read error message");
					}
				}
			}
			foreach (PlayerStored component in Components)
			{
				JsonObject jsonObject = null;
				string nameShort = component.GetNameShort();
				value = _data.GetOrDefault(nameShort, null);
				if (!string.IsNullOrEmpty(value))
				{
					jsonObject = JsonObject.FromJson(value);
				}
				try
				{
					component.Deserialize(jsonObject);
				}
				catch (Exception ex)
				{
					string errorPrefix = "Deserialization error for component " + component.GetNameFull() + ": ";
					try
					{
						errorMessages = errorMessages + errorPrefix + ex + "\n";
					}
					catch
					{
						Debug.LogError(errorPrefix + "Failed to read error message");
					}
				}
			}
			// Only Current copies the loaded keys into param, which Save later writes back.
			if (IsCurrent() && _data != null)
			{
				foreach (KeyValuePair<string, string> item in _data)
				{
					param[item.Key] = item.Value;
				}
			}
			yield return null;
			// Loaded reflects only component errors; errors from handlers are added to the log
			// afterwards.
			Loaded = string.IsNullOrEmpty(errorMessages);
			string loadedError = Extensions.TryExecute(Player.OnLoaded, this, firstLoad);
			if (loadedError != null)
			{
				errorMessages = errorMessages + "OnLoaded: \n" + loadedError + "\n";
			}
			yield return null;
			string afterLoadedError = Extensions.TryExecute(Player.OnAfterLoaded, this, firstLoad);
			if (afterLoadedError != null)
			{
				errorMessages = errorMessages + "OnAfterLoaded: \n" + afterLoadedError + "\n";
			}
			if (IsVersionChanged && Player.OnVersionChanged != null)
			{
				Player.OnVersionChanged(this, VersionLoaded);
			}
			if (!string.IsNullOrEmpty(errorMessages))
			{
				Debug.LogError(errorMessages);
			}
			// A failed local load offers the report dialog and stops before the slot shift, so the
			// backups stay untouched.
			if (!Loaded && _userID == null)
			{
				ShowReportDialog(errorMessages, _useBackup: true);
				yield break;
			}
			yield return null;
			if (firstLoad)
			{
				int slot;
				// Copies data_1 to data_2, then data_0 to data_1; going downwards copies each slot
				// before it is overwritten. data_0 is kept until the next Save replaces it.
				for (slot = 1; slot >= 0; slot--)
				{
					if (PlayerPrefs.HasKey("data_" + slot))
					{
						PlayerPrefs.SetString("data_" + (slot + 1), PlayerPrefs.GetString("data_" + slot));
					}
				}
				PlayerPrefs.Save();
				// A new profile has nothing of its own to upload: its empty data would stand on the server as the account's save.
				if (gotProfile && SocialManager.player != null && !string.IsNullOrEmpty(SocialManager.player.id))
				{
					string uIServer = ServerDataTransfer.UIDatServer;
					Dictionary<string, string> saveParams = new Dictionary<string, string>(param);
					MessageArgs saveArgs = new MessageArgs
					{
						{
							StoreParamName.Mode,
							ServerDataTransfer.UIDatServer
						}
					};
					StartCoroutine(ServerDataTransfer.SaveDataOnServer(uIServer, saveParams, saveArgs));
				}
			}
		}

		/// <summary>
		/// Uses the server when given an id; otherwise it takes the first of slots 0 to 2 that
		/// getDataFromPref accepts, logging each failed slot.
		/// </summary>
		private IEnumerator doLoad(string _userID = null, bool _loadDefaultOnError = false)
		{
			bool gotProfile = false;
			yield return null;
			if (_userID != null)
			{
				yield return this.StartCoroutine(ServerDataTransfer.getDataFromServer(_userID));
				gotProfile = !string.IsNullOrEmpty(ServerDataTransfer.lastUID);
				if (!gotProfile && !_loadDefaultOnError)
				{
					yield break;
				}
			}
			if (_userID == null)
			{
				int slot;
				for (slot = 0; slot < SavesCount; slot++)
				{
					if (PlayerPrefs.HasKey("data_" + slot))
					{
						gotProfile = true;
						break;
					}
				}
				if (gotProfile)
				{
					int loadSlot;
					for (loadSlot = 0; loadSlot < SavesCount; loadSlot++)
					{
						bool dataFromPref;
						try
						{
							dataFromPref = ServerDataTransfer.getDataFromPref("CityBuilderFile", "data_" + loadSlot, string.Empty);
						}
						catch (Exception ex)
						{
							dataFromPref = false;
							Debug.LogError("Err " + ex.Message);
						}
						if (dataFromPref)
						{
							break;
						}
						Debug.LogError("Failed to load Profile #" + loadSlot);
					}
				}
			}
			// Drives the inner routine by hand because a yield cannot sit inside a try with a
			// catch; exceptions are caught around MoveNext instead.
			IEnumerator loadRoutine = doLoad(ServerDataTransfer.GetCachedString(_userID ?? "CityBuilderFile"), _userID);
			while (true)
			{
				object ret = null;
				try
				{
					if (!loadRoutine.MoveNext())
					{
						break;
					}
					ret = loadRoutine.Current;
				}
				catch (Exception ex)
				{
					Debug.LogError("Error loading: " + ex + "\n" + ex.StackTrace);
					Loaded = false;
					ShowReportDialog(ex + "\n" + ex.StackTrace, _useBackup: true);
					break;
				}
				yield return ret;
			}
		}

		public static void ShowReportDialog(string _message = null, bool _useBackup = true)
		{
			// Offers to send a report with the message, or to call TryFix.
			UIDialog.ShowQueued(Extensions.Localize("Error"), Extensions.Localize("LoadError"), new UIDialog.ButtonBlue(Extensions.Localize("make_report"), delegate
			{
				UISettingsInterface.MakeReport(_message);
			}), new UIDialog.ButtonDefault(Extensions.Localize("fix"), delegate
			{
				TryFix(_useBackup);
			}));
		}

		/// <summary>
		/// Rotates slots so data_1 becomes data_0, data_2 becomes data_1 and the old data_0 becomes
		/// data_2; the next load then tries the older backup first and the failing save last.
		/// Current then reloads.
		/// </summary>
		private static void TryFix(bool _useBackup = true)
		{
			if (_useBackup)
			{
				string newestSave = PlayerPrefs.GetString("data_0");
				for (int i = 1; i < SavesCount; i++)
				{
					if (PlayerPrefs.HasKey("data_" + i))
					{
						PlayerPrefs.SetString("data_" + (i - 1), PlayerPrefs.GetString("data_" + i));
					}
				}
				PlayerPrefs.SetString("data_" + 2, newestSave);
				PlayerPrefs.Save();
			}
			Current.Load();
		}

		/// <summary>
		/// Checks run in order: Current only, loaded only, and no veto unless forced. Components
		/// whose CanSave returns false keep their previous param value, and a null Serialize result
		/// is stored as an empty string.
		/// </summary>
		public void Save(bool _forced = false, bool _toServer = false)
		{
			if (!IsCurrent())
			{
				return;
			}
			if (!Loaded)
			{
				Debug.LogError("Can't save - not loaded yet.");
				return;
			}
			if (!_forced && Player.CanSave != null)
			{
				bool _canSave = true;
				Player.CanSave(ref _canSave);
				if (!_canSave)
				{
					Debug.LogWarning("Saving was blocked. Not really an error.");
					return;
				}
			}
			foreach (PlayerStored component in Components)
			{
				if (!component.CanSave())
				{
					continue;
				}
				try
				{
					JsonObject jsonObject = component.Serialize();
					string text = ((jsonObject != null) ? jsonObject.ToJson() : string.Empty);
					if (text == null)
					{
						Debug.LogError("Json Serialization error for component " + component.GetNameFull());
					}
					else
					{
						param[component.GetNameShort()] = text;
					}
				}
				catch (Exception ex)
				{
					Debug.LogError("Attention! Serialization error in " + component.GetNameFull() + " " + ex.Message);
				}
			}
			// Refuses to write when entities or items are shorter than two characters; "{}" has
			// length 2 and passes.
			if (!param.ContainsKey("en") || param["en"].Length < 2)
			{
				Debug.LogError("Warning! Empty Entities!");
				return;
			}
			if (!param.ContainsKey("it") || param["it"].Length < 2)
			{
				Debug.LogError("Warning! Empty Items!");
				return;
			}
			param["lvl"] = level.ToString();
			param["time"] = Clocks.totalTimeInGame.ToString();
			param["last"] = DateTime.Now.ToBinary().ToString();
			param["imei"] = IMEI;
			param["ver"] = Config.CurrentBundle.version;
			param["zip"] = "fix";
			// Only data_0 is written; older slots change only through the first-load shift and
			// TryFix.
			ServerDataTransfer.SaveDataOnPref("CityBuilderFile", param, "data_0");
			PlayerPrefs.Save();
			LastSaveUpdated = DateTime.Now;
			if (Player.OnSaved != null)
			{
				Player.OnSaved(this);
			}
		}

		/// <summary>
		/// Empties the values but keeps the keys, so HaveSaves stays true.
		/// </summary>
		public void Delete()
		{
			for (int slot = 2; slot >= 0; slot--)
			{
				PlayerPrefs.SetString("data_" + slot, string.Empty);
			}
			PlayerPrefs.Save();
		}

		public void DeleteFull()
		{
			// Removes every PlayerPrefs key, settings included, not only the save slots.
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Reads "lvl" and the components' short names as top-level PlayerPrefs keys, not from the
		/// data_ slots.
		/// </summary>
		public void Print()
		{
			Debug.Log("Level:" + (PlayerPrefs.HasKey("lvl") ? PlayerPrefs.GetInt("lvl") : LevelDefault));
			foreach (PlayerStored component in Components)
			{
				if (PlayerPrefs.HasKey(component.GetNameShort()))
				{
					Debug.Log(component.GetNameShort() + " : " + PlayerPrefs.GetString(component.GetNameShort(), "null"));
				}
			}
		}
	}
}
