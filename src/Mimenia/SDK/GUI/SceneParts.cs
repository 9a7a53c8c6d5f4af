using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Stands in for the game's scene and prefabs, which are not in src: builds the GUI as the scene
	/// holds it (a root with GUIManager, the window background, the vignette, SoaringText, one child
	/// object per window, and the main interface (HUD) with its counters), and, as the inspector would,
	/// gives every serialized field of a component type (or GameObject, Transform, Sprite) that is still
	/// empty a blank child object carrying that component (a blank sprite for art). Fields named like templates (…Part, …Prefab, prefab) get
	/// inactive children, as prefabs are not shown themselves. List cells: see Cells.
	/// </summary>
	public static class SceneParts
	{
		/// <summary>
		/// The cell template of a GUIList field ("Owner.field", or the path of fields from the window),
		/// by type name; ItemPrefab otherwise.
		/// </summary>
		public static readonly Dictionary<string, string> Cells = new Dictionary<string, string>
		{
			{ "UIDialog.itemListBuyPart.items", "BuyItemPrefab" },
			{ "UIExtendStorageInterface.items", "BuyItemPrefab" },
			{ "UIUpgradeTouristBoatInterface.needsPrefab", "BuyItemPrefab" },
			{ "UIBank.bundles", "BankBundlePrefab" },
			{ "UIFriendsInterface.friendsList", "FriendsIcon" },
			{ "UIFestivalInterface.itemsList", "LoadItemPrefab" },
			{ "UIAchievementInterface.achievementsPool", "AchievementLine" },
			{ "UIActiveQuest.buttons", "UiActiveQuestButton" },
			{ "QuestsInterface.objectives", "QuestObjectiveItem" },
			{ "UIGiftInterface.items", "ItemPrefab" },
			{ "UICarQuests.orders", "UIOrderItem" },
			{ "UICarQuests.tasks", "UIOrderTaskItem" },
			{ "ShopWindow.list", "ShopItemPrefab" },
			{ "StoragePanel.buildings", "StoredBuildingPrefab" },
			{ "UIProduceInterface.recipes", "RecipePrefab" },
			{ "RecipePrefab.ingredients", "TaskBubble" },
			{ "UILevelUpInterface.rewards", "ItemPrefab" },
		};

		/// <summary>
		/// Rows of parts ("Owner.field") that the code reads by index, by their length in the scene.
		/// </summary>
		public static readonly Dictionary<string, int> Rows = new Dictionary<string, int>
		{
			{ "UIOrderItem.rewardLabels", 2 },
			{ "UIOrderItem.rewardIcons", 2 },
		};

		/// <summary>
		/// Components that the scene puts beside a part ("Owner.field"), by type name, where the
		/// code fetches them with GetComponent.
		/// </summary>
		public static readonly Dictionary<string, string> Extras = new Dictionary<string, string>
		{
			{ "UIRoulette.roll", "UnityEngine.HingeJoint2D, UnityEngine" },
			{ "UIExtendStorageInterface.extendButton", "SpriteToggle" },
			{ "GUIManager.mainUI", "HUD" },
			{ "HUD.particlesPrefab", "UnityEngine.ParticleSystem, UnityEngine" },
			{ "UIProduceInterface.draggerPrefab", "UnityEngine.UI.Image, UnityEngine" },
			{ "UISpeedUp.speedUpButton", "UISpeedUpButton" },
		};

		/// <summary>
		/// Parts that the scene puts in a group of their own under their owner ("Owner.field", by the
		/// group's name), which the code shows and hides as one.
		/// </summary>
		public static readonly Dictionary<string, string> Groups = new Dictionary<string, string>
		{
			{ "UIFriendsInterface.facebookButton", "loginRow" },
			{ "HUD.confirmDragButton", "dragPanel" },
			{ "HUD.cancelDragButton", "dragPanel" },
			{ "HUD.storeButton", "dragPanel" },
			{ "HUD.sellButton", "dragPanel" },
			{ "TaskItem.image", "jobFrame" },
			{ "TaskItem.speedUpButton", "buyFrame" },
			{ "TaskItem.buttonText", "buyFrame" },
			{ "AchievementLine.progressSlider", "progressPanel" },
		};

		/// <summary>
		/// Parts that the scene holds hidden until the code shows them ("Owner.field").
		/// </summary>
		public static readonly List<string> Hidden = new List<string> { "SoaringText.text" };

		/// <summary>
		/// What the scene's buttons run when clicked ("Owner.field"), as their inspector wiring does: the
		/// main interface's window buttons and the buttons of a drag.
		/// </summary>
		public static readonly Dictionary<string, UnityEngine.Events.UnityAction> Clicks = new Dictionary<string, UnityEngine.Events.UnityAction>
		{
			{ "HUD.friendsButton", UIFriendsInterface.Show },
			{ "HUD.settingsButton", () => WindowBase.Open<UISettingsInterface>() },
			{ "HUD.storageButton", () => WindowBase.Open<StoragePanel>() },
			{ "HUD.bankButton", () => UIBank.ShowGem(Plugins.StatisticTag.UNDEFINED) },
			{ "HUD.rouletteButton", UIRoulette.Show },
			{ "HUD.homeButton", Players.ReturnHome },
			{ "HUD.confirmDragButton", () => Map.instance.ConfirmDrag() },
			{ "HUD.cancelDragButton", () => Map.instance.CancelDrag() },
			{ "HUD.storeButton", () => UIMoveBuildingsInStorage.Show(Map.instance.CurrenltyDragged.data.Entity) },
			{ "HUD.sellButton", () => UISaleBuilding.Show(Map.instance.CurrenltyDragged.data.Entity) },
		};

		/// <summary>
		/// Values that the scene gives a component's serialized fields (as JSON), by type name.
		/// </summary>
		public static readonly Dictionary<string, string> Values = new Dictionary<string, string>
		{
			{ "UIRoulette", "{\"colors\":[{\"r\":1,\"g\":1,\"b\":1,\"a\":1},{\"r\":1,\"g\":0.8,\"b\":0.2,\"a\":1},{\"r\":1,\"g\":1,\"b\":1,\"a\":1},{\"r\":1,\"g\":0.3,\"b\":0.3,\"a\":1}]}" },
			{ "ShopWindow", "{\"categories\":[{\"name\":\"Houses\",\"Category\":[\"House\",\"MaxPopulation\"],\"SubCategories\":[]},"
				+ "{\"name\":\"Farms\",\"Category\":[\"Farm\",\"Factory\",\"Work\"],\"SubCategories\":[]},{\"name\":\"Decorations\",\"Category\":[\"Decoration\",\"Fence\"],"
				+ "\"SubCategories\":[{\"name\":\"Roads\",\"entetys\":[7]}]}]}" },
			{ "UIRoadEditInterface", "{\"Settings\":9}" },
		};

		/// <summary>
		/// Window classes that are only bases of others, not placed in the scene themselves.
		/// </summary>
		public static readonly List<string> Bases = new List<string> { "WindowBase", "UINeedItem", "UINeedBuyItem", "UINeedBuyItemWithPicture", "UINeedQuestItem", "WindowWithMob", "UILoadGoods" };

		/// <summary>
		/// The counters (UIItemCountSlider) of the main interface, one per currency: the fields of the item
		/// database's data that give their item ids.
		/// </summary>
		public static readonly List<string> Counters = new List<string> { "basicCurrencyId", "bankCurrencyId", "expId" };

		private const int Depth = 5;

		private static readonly Font BlankFont = new Font("blank");

		/// <summary>
		/// The GUI root with GUIManager and every window of the game, awake; call Engine.Step once
		/// afterwards so that GUIManager hides the closed windows.
		/// </summary>
		public static GUIManager BuildGUI()
		{
			var root = new GameObject("GUI", typeof(RectTransform));
			root.SetActive(false);
			var manager = Fill(root.AddComponent<GUIManager>(), 0, null, "GUIManager");
			Add(typeof(WindowBackground), root.transform);
			Add(typeof(GUIVignette), root.transform);
			Add(typeof(FloatingGUI), root.transform);
			var soaring = Type.GetType("SoaringText, " + typeof(GUIManager).Assembly.FullName);
			if (soaring != null)
				Add(soaring, root.transform);
			foreach (var type in typeof(WindowBase).Assembly.GetTypes().Where(t => typeof(WindowBase).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && !Bases.Contains(t.Name)).OrderBy(t => t.Name))
				Add(type, root.transform);
			// The counters hold the ids that the item database's data gives its currencies.
			var items = Resources.Load<TextAsset>(DataManager.Folder + "Items");
			for (int i = 0; items != null && i < Counters.Count; i++)
			{
				var counter = Add(typeof(UIItemCountSlider), root.GetComponentInChildren<HUD>(true).transform);
				JsonUtility.FromJsonOverwrite("{\"itemId\":" + JObject.Parse(items.text)[Counters[i]] + "}", counter);
			}
			// The settings window holds a toggle for each language.
			foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode)))
				((LanguageToggleButton)Add(typeof(LanguageToggleButton), root.GetComponentInChildren<UISettingsInterface>(true).transform)).myLanguage = code;
			RouletteWheel(root.GetComponentInChildren<UIRoulette>(true));
			// The Facebook quests' window holds a button for each quest.
			for (int quest = 1; quest <= 3; quest++)
				((UISuperFriendlyButton)Add(typeof(UISuperFriendlyButton), root.GetComponentInChildren<UISuperFriendly>(true).transform)).FBType = quest;
			// The population's counter, the list of the active quests and the shop's button.
			Add(typeof(ResourceIndicator), root.GetComponentInChildren<HUD>(true).transform);
			Add(typeof(UIActiveQuest), root.GetComponentInChildren<HUD>(true).transform);
			Add(typeof(ShopButton), root.GetComponentInChildren<HUD>(true).transform);
			// The GUI's texts: their fonts are swapped by language and their glyphs prepared ahead (FontPrecache
			// collects them as the editor's Reset does when the component is added).
			var texts = root.GetComponentsInChildren<UnityEngine.UI.Text>(true);
			// A text's font is art: a blank one.
			foreach (var text in texts)
				text.font = text.font ?? BlankFont;
			var swapper = root.AddComponent<LanguageFontSwapper>();
			typeof(LanguageFontSwapper).GetField("possibleTargets", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(swapper, texts);
			var precache = root.AddComponent<FontPrecache>();
			typeof(FontPrecache).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(precache, null);
			root.SetActive(true);
			return manager;
		}

		/// <summary>
		/// The roulette's wheel as its prefab holds it: the wheel (roll) turns on its hinge as one body
		/// (rollerCircle), with eight sectors around it, each with a peg by its leading edge, and the pointer
		/// (detector) at its top, which the pegs touch as they pass.
		/// </summary>
		private static void RouletteWheel(UIRoulette _roulette)
		{
			const float radius = 100f, peg = 5f;
			var roll = _roulette.roll;
			_roulette.rollerCircle = roll.GetComponent<Rigidbody2D>();
			_roulette.rollerCircle.angularDrag = 1f;
			roll.GetComponent<HingeJoint2D>().motor = new JointMotor2D { motorSpeed = 720f, maxMotorTorque = 10000f };
			var detector = (Transform)typeof(UIRoulette).GetField("detector", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_roulette);
			detector.localPosition = roll.localPosition + new Vector3(0f, radius, 0f);
			detector.gameObject.AddComponent<CircleCollider2D>().radius = peg;
			for (int i = 0; i < 8; i++)
			{
				float angle = i * 45f * Mathf.Deg2Rad;
				var sector = Build<UIRouletteSector>(roll);
				sector.transform.localPosition = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * radius;
				// The wheel turns anticlockwise: the peg leaves the pointer just as the sector's leading edge passes under it.
				float pegAngle = angle - Mathf.PI / 8f - 2f * (float)Math.Asin(peg / radius);
				var collider = sector.gameObject.AddComponent<CircleCollider2D>();
				collider.radius = peg;
				collider.offset = new Vector2(Mathf.Sin(pegAngle) - Mathf.Sin(angle), Mathf.Cos(pegAngle) - Mathf.Cos(angle)) * radius;
			}
		}

		/// <summary>
		/// One scene object carrying T, with its parts, awake.
		/// </summary>
		public static T Build<T>(Transform _parent = null) where T : Component
		{
			return (T)Add(typeof(T), _parent);
		}

		private static Component Add(Type _type, Transform _parent)
		{
			var go = Child(_type.Name, _parent);
			bool active = go.activeSelf;
			go.SetActive(false);
			var component = go.AddComponent(_type);
			string values;
			if (Values.TryGetValue(_type.Name, out values))
				JsonUtility.FromJsonOverwrite(values, component);
			Fill(component, 0, null, _type.Name);
			go.SetActive(active);
			return component;
		}

		private static GameObject Child(string _name, Transform _parent)
		{
			var go = new GameObject(_name, typeof(RectTransform));
			if (_parent != null)
				go.transform.SetParent(_parent, false);
			return go;
		}

		private static T Fill<T>(T _component, int _depth, string _cell, string _path) where T : Component
		{
			if (_depth >= Depth)
				return _component;
			for (var type = _component.GetType(); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsDefined(typeof(NonSerializedAttribute), false) || !field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
						continue;
					var fieldType = field.FieldType;
					// The cell template of a list comes from the table.
					if (_component is GUIList && fieldType == typeof(GUIItem))
						fieldType = Type.GetType((_cell ?? "ItemPrefab") + ", " + typeof(GUIList).Assembly.FullName) ?? fieldType;
					string cell, extra;
					if (!Cells.TryGetValue(_path + "." + field.Name, out cell))
						Cells.TryGetValue(type.Name + "." + field.Name, out cell);
					Extras.TryGetValue(type.Name + "." + field.Name, out extra);
					if (fieldType.IsArray && Keyed(fieldType.GetElementType()) != null && ((Array)field.GetValue(_component) ?? new int[0]).Length == 0)
					{
						field.SetValue(_component, Entries(fieldType.GetElementType(), field.Name, _component.transform, _depth, _path + "." + field.Name));
						continue;
					}
					if (fieldType.IsArray)
					{
						var array = (Array)field.GetValue(_component);
						int rows;
						if (array == null && Rows.TryGetValue(type.Name + "." + field.Name, out rows))
							field.SetValue(_component, array = Array.CreateInstance(fieldType.GetElementType(), rows));
						for (int i = 0; array != null && i < array.Length; i++)
						{
							if (array.GetValue(i) == null || array.GetValue(i).Equals(null))
								array.SetValue(Part(fieldType.GetElementType(), field.Name + i, _component.transform, _depth, cell, _path + "." + field.Name), i);
						}
						continue;
					}
					// A curve that no prefab sets is blank, as Unity gives it.
					if (fieldType == typeof(AnimationCurve) && field.GetValue(_component) == null)
						field.SetValue(_component, new AnimationCurve());
					var value = field.GetValue(_component) as UnityEngine.Object;
					if (value == null)
					{
						string key = type.Name + "." + field.Name, group;
						var parent = _component.transform;
						if (Groups.TryGetValue(key, out group))
							parent = parent.Find(group) ?? Child(group, parent).transform;
						var part = Part(fieldType, field.Name, parent, _depth, cell, _path + "." + field.Name);
						if (part != null && fieldType.IsInstanceOfType(part))
							field.SetValue(_component, part);
						UnityEngine.Events.UnityAction click;
						if (part is UnityEngine.UI.Button button && Clicks.TryGetValue(key, out click))
							button.onClick.AddListener(click);
						if (Hidden.Contains(key) && part is Component hidden)
							hidden.gameObject.SetActive(false);
						var extraType = extra == null ? null : Type.GetType(extra.Contains(",") ? extra : extra + ", " + typeof(GUIList).Assembly.FullName);
						var host = part is Component c ? c.gameObject : part as GameObject;
						if (host != null && extraType != null)
							Fill(host.AddComponent(extraType), _depth + 1, null, _path + "." + field.Name);
					}
				}
			}
			return _component;
		}

		/// <summary>
		/// The enum field that keys the entries of a list of a serializable class (such as an animation and its
		/// animator): the scene holds one entry for each of its values.
		/// </summary>
		private static FieldInfo Keyed(Type _type)
		{
			if (_type.IsValueType || typeof(UnityEngine.Object).IsAssignableFrom(_type) || !_type.IsDefined(typeof(SerializableAttribute), false))
				return null;
			var first = _type.GetFields(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault();
			return first != null && first.FieldType.IsEnum ? first : null;
		}

		private static Array Entries(Type _type, string _name, Transform _parent, int _depth, string _path)
		{
			var values = Enum.GetValues(Keyed(_type).FieldType);
			var array = Array.CreateInstance(_type, values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				var entry = Activator.CreateInstance(_type);
				foreach (var field in _type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (field.FieldType.IsEnum)
						field.SetValue(entry, values.GetValue(i));
					else if (field.GetValue(entry) == null)
						field.SetValue(entry, Part(field.FieldType, _name + values.GetValue(i), _parent, _depth, null, _path));
				}
				array.SetValue(entry, i);
			}
			return array;
		}

		private static object Part(Type _type, string _name, Transform _parent, int _depth, string _cell, string _path)
		{
			if (_type == typeof(Sprite))
				return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			if (_type == typeof(GameObject))
				return Child(_name, _parent);
			if (!typeof(Component).IsAssignableFrom(_type) || _type.IsAbstract)
				return null;
			var go = Child(_name, _parent);
			if (typeof(Transform).IsAssignableFrom(_type))
				return go.transform;
			var component = Fill(go.AddComponent(_type), _depth + 1, _cell, _path);
			if (_name.EndsWith("Part") || _name.EndsWith("Prefab") || _name == "prefab")
				go.SetActive(false);
			return component;
		}
	}
}
