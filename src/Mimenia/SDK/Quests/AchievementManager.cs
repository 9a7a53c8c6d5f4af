/*
 * Tracks achievements for the current player and marks finished ones on an achievement building.
 * The first manager to start becomes Instance, hooks a handler for each achievement into item,
 * quest or collect events, and refreshes the notification one frame later. Level-ups, opening the
 * building's repair box, loaded saves and claimed rewards refresh it again. Each Achievement moves
 * through its levels list and carries surplus progress into the next level when a reward is
 * claimed. Progress, level and claim state are saved by list index.
 */
namespace Mimenia.SDK.Quests
{
	using System;
    using System.Collections;
    using System.Collections.Generic;
	using Entities;
	using Mimenia.SDK.GUI;
	using Items;
	using Plugins;
	using Sirenix.OdinInspector;
	using UnityEngine;

	public class AchievementManager : PlayerStored
	{
		public static AchievementManager Instance;

		[SerializeField]
		private IconBubble iconPrefab;

		[SerializeField, Id(typeof(EntityDatabase))]
		private int achievementBuildingId;
		private EntityBase _achievementBuildingEntity;
		private EntityView _achievementBuildingView;
		
		[SerializeField]
		AnimationClip notificationClip;
		
		[SerializeField]
		private Sprite[] achievementsIcons = new Sprite[0];

		public int appearLevel = 7;

		/// <summary>
		/// The entity is looked up once by database id and its view is created and cached. While
		/// the entity is missing this returns null and tries again on the next access.
		/// </summary>
		private EntityView achievementBuilding {
			get {
				if (_achievementBuildingView != null)
					return _achievementBuildingView;
				if (_achievementBuildingEntity == null) {
					_achievementBuildingEntity = Player.Entities.GetEntity(EntityDatabase.instance[achievementBuildingId]);
					if (_achievementBuildingEntity == null)
						return null;
				}
				
				_achievementBuildingView = _achievementBuildingEntity.ViewObjectCreate();
				return _achievementBuildingView;
			}
		}

		public const string NameShort = "ac";
		public const string NameFull = "Achievements";
		Transform _shine;

		[SerializeField]
		private List<Achievement> achivements;
		public List<Achievement> Achivements
		{
			get { return achivements ?? (achivements = new List<Achievement>()); }
			set { achivements = value; }
		}

		protected void Awake() {}

		[HideInInspector] 
		public bool achievementsLoaded;

		IEnumerator Start() {
			// Only the first instance sets anything up; later ones leave Instance and all
			// subscriptions untouched.
			if (Instance == null) {
				Instance = this;
				SetupAchievements();
				yield return null;
				Notification();
				Player.OnLevelUp += Notification;
				if (achievementBuilding != null && achievementBuilding.Entity != null) {
					var repairableMansion = achievementBuilding.Entity as EntityRepairable;
					
					// Notification returns early while the building is unrepaired, so opening the
					// box triggers one refresh, after which the handler unsubscribes itself.
					if (repairableMansion != null && !repairableMansion.IsRepaired) {
						repairableMansion.OnBoxOpen += mansion_OnBoxOpen;
					}
				}
			}
		}

		void mansion_OnBoxOpen() {
			Notification();
			
			var repairableMansion = achievementBuilding.Entity as EntityRepairable;
			if (repairableMansion != null) {
				repairableMansion.OnBoxOpen -= mansion_OnBoxOpen;
			}
		}

		void SetupAchievements() {
			for (var i = 0; i < Achivements.Count; i++) {
				if (Achivements[i] == null) continue;
				SetupAchievement(Achivements[i]);
			}

			achievementsLoaded = true;
		}

		/// <summary>
		/// Each handler captures its own achievementData, so progress goes only to that
		/// achievement. A refresh is requested only when SubmitProgress reports the goal reached
		/// and the player is at appearLevel or above.
		/// </summary>
		void SetupAchievement(Achievement achievementData) {
			switch (achievementData.actionType) {
				case AchievementType.Collect:
					PlayerItemsHandler getResource = (id, count, _statisticTag) => {
						// Only gains count: non-positive changes and items outside itemIds are
						// ignored.
						if (count <= 0) return;
						if (!achievementData.itemIds.Contains(id)) return;
						if (achievementData.SubmitProgress(count) && Player.Current.level >= appearLevel)
							Notification();
					};
					Player.Current.Items.ItemsUpdatedEvent -= getResource;
					Player.Current.Items.ItemsUpdatedEvent += getResource;
					break;
				case AchievementType.Fulfill:
					Action<QuestType> fulfilled = questType => {
						if (achievementData.questTypeNeeded != questType) return;
						if (achievementData.SubmitProgress() && Player.Current.level >= appearLevel)
							Notification();
					};
					QuestManagerBasic.OnCompleteQuestType -= fulfilled;
					QuestManagerBasic.OnCompleteQuestType += fulfilled;
					break;
				case AchievementType.Destroy:
					Func<EntityCollectable,  bool, bool> destroyed = (collectable, forced) => {
						if (!achievementData.entitiesIds.Contains(collectable.EntityData.id)) return true;
						if (achievementData.SubmitProgress() && Player.Current.level >= appearLevel)
							Notification();
						return true;
					};
					EntityCollectable.OnCollect -= destroyed;
					EntityCollectable.OnCollect += destroyed;
					break;
			}
		}

		public void Notification(Player dummy = null) {
			if (!Player.Active.IsCurrent()) return;
			if (Player.Current.level < appearLevel || achievementBuilding == null) return;
			if (achievementBuilding.Entity is EntityRepairable && !(achievementBuilding.Entity as EntityRepairable).IsRepaired) return;
			// Takes the highest level among achievements that are done but whose reward chain is
			// unfinished. For example, done achievements at levels 0 and 2 give next = 2, which
			// selects achievementsIcons[2].
			var next = -1;
			for (var i = 0; i < Achivements.Count; i++) {
				var achievement = Achivements[i];
				if (achievement.RewardDone) continue;
				if (!achievement.done) continue;
				next = Mathf.Max(next, achievement.level);
			}
			if (next > -1) {
				Bubbles.Hide(achievementBuilding.BubbleNode);
				// With no icon for that level the bubble is skipped, but the shine and animation
				// still play.
				if (achievementsIcons.IsInRange(next)) {
					var bubble = (IconBubble) (iconPrefab != null ?
						Bubbles.BPrefab(iconPrefab.gameObject)
						: Bubbles.BCustom(null));
					bubble.Set(achievementsIcons[next], () => GUIManager.Instance.OpenWindow<UIAchievementInterface>());
					Bubbles.ShowCustom(achievementBuilding.BubbleNode, 1, bubble);
				}

				if (_shine == null) {
					_shine = Instantiate(Bubbles.GetShine());
					_shine.SetParent(achievementBuilding.BubbleNode);
					_shine.localScale = new Vector3(5, 4, 1);
					_shine.localPosition = new Vector3(0, -.3f, 0);
					_shine.rotation = new Quaternion(0, 0, 0, 0);
				}		
				_shine.gameObject.SetActive(true);
				var go = achievementBuilding.gameObject;
				var anim = go.GetComponent<Animation>();
				if (anim == null)
					anim = go.AddComponent<Animation>();
				// The Animation component is added when the building has none, then the
				// notification clip is cross-faded in.
				anim.AddClip(notificationClip, notificationClip.name);
				anim.playAutomatically = false;
				var state = anim[notificationClip.name];
				state.enabled = true;
				anim.CrossFade(notificationClip.name);
			}
			else {
				// Nothing to claim: the bubble and shine are hidden and any Animation on the
				// building is disabled.
				Bubbles.Hide(achievementBuilding.BubbleNode);
				if (_shine != null)
					_shine.gameObject.SetActive(false);
				var go = achievementBuilding.gameObject;
				var anim = go.GetComponent<Animation>();
				if (anim != null)
					anim.enabled = false;
			}
		}

		public override string GetNameShort() { return NameShort; }

		public override string GetNameFull() { return NameFull; }

		protected void OnDestroy() {
			Player.OnLevelUp -= Notification;
		}

		/// <summary>
		/// Keys are the list index plus a suffix (0_p, 0_l, 0_r, ...), so reordering or inserting
		/// achievements shifts which saved values each one receives.
		/// </summary>
		public override JsonObject Serialize() {
			var data = new JsonObject();
			for (var i = 0; i < Achivements.Count; i++) {
				data.Add(i + "_p", Achivements[i].progress);
				data.Add(i + "_l", Achivements[i].level);
				data.Add(i + "_r", Achivements[i].RewardDone);
			}
			return data;
		}

		public override void Deserialize(JsonObject _data) {
			// Missing keys fall back to 0 or false. The refresh runs only after SetupAchievements,
			// because before that Start performs it.
			if (!Player.Active.IsCurrent()) return;
			for (var i = 0; i < Achivements.Count; i++) {
				Achivements[i].progress = JSONHelper.Get(_data, i + "_p", 0);
				Achivements[i].level = JSONHelper.Get(_data, i + "_l", 0);
				Achivements[i].RewardDone = JSONHelper.Get(_data, i + "_r", false);
			}

			if (achievementsLoaded) Notification();
		}
	}

	[Serializable]
	public class AchievementLevel
	{
		public int goal;
		public Item reward;
		public string id;
	}

	[Serializable]
	public class Achievement
	{
		public string name;
		public Sprite icon;
		public AchievementType actionType;
		public QuestType questTypeNeeded;

		[SerializeField, Id(typeof(EntityDatabase))]
		public List<int> entitiesIds;

		[SerializeField, Id(typeof(ItemDatabase))]
		public List<int> itemIds;
		
		public int progress;
		
		public int level;
		public List<AchievementLevel> levels = new List<AchievementLevel>();

		/// <summary>
		/// -1 when level falls outside levels; done then holds for any progress of -1 or more.
		/// </summary>
		public int maxProgress => levels.IsInRange(level) ? levels[level].goal : -1;
		public bool done => progress >= maxProgress;
		public string id => level >= 0 && levels.Count > level ? levels[level].id : String.Empty;
		public bool RewardDone { get; set; }

		/// <summary>
		/// Sorts best first. Rank is progress / maxProgress, plus 1 when done and minus 5 once all
		/// rewards are claimed. For example, 5 of 10 ranks 0.5 and 10 of 10 ranks 2, so the
		/// finished one comes first and claimed chains sink to the end.
		/// </summary>
		public static int compare(Achievement x, Achievement y) {
			var xRank = (float) x.progress / x.maxProgress;
			if (x.done)
				xRank += 1;
			if (x.RewardDone)
				xRank -= 5;
			var yRank = (float) y.progress / y.maxProgress;
			if (y.done)
				yRank += 1;
			if (y.RewardDone)
				yRank -= 5;
			if (xRank > yRank) return -1;
			if (xRank < yRank) return 1;
			return 0;
		}

		/// <summary>
		/// Progress keeps adding up past the goal; this returns true only while a valid level's
		/// goal is met.
		/// </summary>
		public bool SubmitProgress(int progressAmount = 1) {
			progress += progressAmount;
			if (maxProgress > 0 && progress >= maxProgress) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Nothing changes if the reward item cannot be added. Otherwise surplus carries over: goal
		/// 10 with progress 13 becomes progress 3 at the next level, and on the last level
		/// RewardDone is set instead.
		/// </summary>
		public void GetReward() {
			if (RewardDone) return;
			if (!Player.Current.Items.AddItem(levels[level].reward, null, StatisticTag.Achievement))
				return;
			if (level < levels.Count - 1) {
				progress -= levels[level].goal;
				level += 1;
			} else {
				RewardDone = true;
			}
			AchievementManager.Instance.Notification();
		}
	}
}
