/*
 * Tracks a counter quest that advances whenever a production job is enqueued or its drops are
 * claimed, either for one randomly chosen entity type or for a whole entity category. OnGenerate
 * stores the target in the objective Obj. OnQuestBegin subscribes to the global job-queue event
 * that matches Job. AddProgress filters each event against the target and bumps Obj.Progress, and
 * OnEnd removes the same subscription. Progress, count and the chosen type all live in Obj, so
 * rewards, display and completion read from it.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using JetBrains.Annotations;
using UnityEngine;

public class QuestLogicDoJob : QuestLogic<QuestLogicDoJob_Objective>
{
	public enum JobKind
	{
		[Tooltip("Запустить таймер: загрузить бизнес, посадить пшеницу и т.д.")]
		BeginJob,
		[Tooltip("Собрать произведенные предметы")]
		CollectDrop
	}

	public enum SelectionKind
	{
		ByCategory,
		ByType
	}

	/// <summary>
	/// Serializable wrapper whose count and indexer pass straight through to List, so Entities can
	/// be used like a list.
	/// </summary>
	[Serializable]
	public class EntityDataList
	{
		public List<EntityData> List = new List<EntityData>();

		public int Count
		{
			get
			{
				return List.Count;
			}
		}

		public EntityData this[int _i]
		{
			get
			{
				return List[_i];
			}
			set
			{
				List[_i] = value;
			}
		}
	}

	public const string Name = "Quests/DoJob";

	public const string Description = "Запустить производство/ Собрать урожай для категории в целом.";

    /// <summary>
    /// Chooses between matching a single entity type picked at generation and matching any entity
    /// whose category equals Category; OnGenerate, AddProgress, GetObjectivesInfo and Show all
    /// branch on it.
    /// </summary>
    public SelectionKind QuestKind = SelectionKind.ByType;

	[Tooltip("Категория, здания которого типа будут учитываться.")]
	[ConditionVisible("QuestKind", new object[] { "ByCategory" })]
	public EntityCategory Category = EntityCategory.House;

	[Tooltip("Сущность, выбираемая из списка случайных образом.")]
	[ConditionVisible("QuestKind", new object[] { "ByType" })]
	public EntityDataList Entities = new EntityDataList();

	[Tooltip("BeginJob - Запустить таймер: загрузить бизнес, посадить пшеницу и т.д.CollectDrop - Собрать произведенные предметы.")]
	public JobKind Job = JobKind.CollectDrop;

	[Tooltip("Награда за каждое дейсвие, увеличивающее счетчик.")]
	public ItemFloat[] RewardPerAction = new ItemFloat[0];

	/// <summary>
	/// Passes the required action count to ItemHelper.Convert together with the per-action rewards,
	/// so the bonus depends on how many actions were demanded.
	/// </summary>
	public override Item[] GetBonusReward()
	{
		return ItemHelper.Convert(RewardPerAction, base.Obj.Count);
	}
	
    protected override void OnGenerate()
	{
        // Without an objective there is nothing to store a target in, so the error is logged and
        // no target is chosen.
        if (Obj == null) {
            Debug.LogError("Objective in DoJob is Null for " + name);
            return;
        }
        switch (QuestKind) {
            case SelectionKind.ByCategory:
                Obj.Generate(Category);
                break;
            case SelectionKind.ByType:
                // Builds the candidate pool: an entry qualifies if the player has reached its
                // minimum level or already owns such an entity, so owned buildings stay eligible
                // below their level. Null entries are logged and skipped.
                List<EntityData> list = new List<EntityData>(Entities.Count);
                for (int i = Entities.Count - 1; i >= 0; i--) {
                    EntityData entityData = Entities[i];
                    if (entityData == null) {
                        Debug.LogError("Entity for DoJob Quest is not specified! " + name);
                    } else if (Player.Current.level >= entityData.GetMinLevel() || Player.Current.Entities.GetEntity(entityData) != null) {
                        list.Add(entityData);
                    }
                }
                // One qualifying entity is picked at random and becomes the objective's target
                // type.
                Obj.Generate(list.GetRandom());
                break;
		}
    }

    /// <summary>
    /// Validation text for the quest setup: null when there is no owner or in ByCategory mode, an
    /// empty string when every ByType entry is valid, otherwise one line per null entry or per
    /// entry whose minimum level exceeds the owning quest's level.
    /// </summary>
    public override string GetObjectivesCorrect() {
        if (OwnerActions == null)
            return null;

        string result = null;
        switch (QuestKind) {
            case SelectionKind.ByType:
                if (Entities.Count == 0)
                    return "Entities are not specified!";
                result = string.Empty;
                for (int i = Entities.Count - 1; i >= 0; i--) {
					if (Entities[i] == null) {
						result += "Entity at position " + i + " is not specified!\n";
					} else if (OwnerActions.OwnerQuest.Level < Entities[i].GetMinLevel()) {
						result += "Entity " + Entities[i].name + " got level " + Entities[i].GetMinLevel() +
						          " while quest got level " + OwnerActions.OwnerQuest.Level + "\n";
					}
				}
				break;
		}
        return result;
	}

    /// <summary>
    /// Subscribes to exactly one global event, chosen by Job; OnEnd removes the same handler.
    /// </summary>
    protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		switch (Job)
		{
		case JobKind.BeginJob:
			ComponentJobQueueData.OnGlobalProduceEnqueue += OnBeginJob;
			break;
		case JobKind.CollectDrop:
			ComponentJobQueueData.OnGlobalDropsClaimed += OnCollectDrop;
			break;
		}
	}

	public override bool ShouldAbandon()
	{
		// A non-positive required count leaves nothing to do, so the quest should be dropped.
		return base.Obj.Count <= 0;
	}

	protected override void OnStart()
	{
		// Completes at once if progress is already at or past the target, so a finished counter
		// does not wait for another event.
		if (base.Obj.Progress >= base.Obj.Count)
		{
			Complete();
		}
	}

	protected override void OnEnd()
	{
		switch (Job)
		{
		case JobKind.BeginJob:
			ComponentJobQueueData.OnGlobalProduceEnqueue -= OnBeginJob;
			break;
		case JobKind.CollectDrop:
			ComponentJobQueueData.OnGlobalDropsClaimed -= OnCollectDrop;
			break;
		}
	}

	/// <summary>
	/// Both handlers ignore everything about the event except the entity's definition and hand that
	/// to AddProgress.
	/// </summary>
	private void OnCollectDrop(ComponentJobQueueData _componentJobQueueData)
	{
		AddProgress(_componentJobQueueData.Entity.EntityData);
	}

	private void OnBeginJob(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		AddProgress(_componentJobQueueData.Entity.EntityData);
	}

	/// <summary>
	/// Counts an action only if the entity matches: by identity with the chosen type in ByType
	/// mode, by category in ByCategory mode. For example, with Count 3 and progress 2, a matching
	/// claim makes progress 3, notifies listeners and completes. Null data is ignored.
	/// </summary>
	private void AddProgress(EntityData _data)
	{
		if (_data == null)
			return;
		switch (QuestKind) {
			case SelectionKind.ByType:
				if (_data != base.Obj.EntityType) {
					return;
				}
				break;
			case SelectionKind.ByCategory:
				if (_data.Category != Category) {
					return;
				}
				break;
		}

		base.Obj.Progress++;
		onProgressUpdate.Execute();
		if (base.Obj.Progress >= base.Obj.Count)
		{
			Complete();
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		// The localization key is built from the job name, for example QuestDoJob_CollectDrop, and
		// its {0} placeholder receives the target's display name.
		string text = Language.Get("QuestDoJob_" + Job);
		switch (QuestKind) {
			case SelectionKind.ByType:
				// A missing type falls back to the literal null for the text and hint and shows no
				// icon, so the objective still renders.
				return new QuestActions.Objective(this, text.Replace("{0}", (base.Obj.EntityType != null) ? base.Obj.EntityType.name.CapitalLocalize() : "null"),
					Language.Get((base.Obj.EntityType != null) ? (base.Obj.EntityType.name + "_hint") : "null"),
					(base.Obj.EntityType != null) ? base.Obj.EntityType.icon : null, base.Obj.Progress, base.Obj.Count);
			case SelectionKind.ByCategory:
			{
				text = text.Replace("{0}", Category.ToString().CapitalLocalize());
				// The category's icon is taken from the first entity definition in that category.
				EntityData entityData = (EntityData)EntityDatabase.instance.GetByCategory(Category).First();
				return new QuestActions.Objective(this, text,
					Language.Get(Category + "_hint"),
					(entityData != null) ? entityData.icon : null, base.Obj.Progress, base.Obj.Count);
			}
			default:
				return null;
		}
	}

	/// <summary>
	/// Focuses the camera on the player's matching entities if any exist; otherwise it opens the
	/// shop on the type or category so one can be bought.
	/// </summary>
	public override void Show()
	{
		switch (QuestKind) {
			case SelectionKind.ByType:
				List<EntityBase> typeEntities = Player.Current.Entities.GetEntities(base.Obj.EntityType);
				if (typeEntities.Count > 0) {
					ShowObject(typeEntities, _scaleUp: true);
				} else {
					ShopWindow.Show(base.Obj.EntityType);
				}
				break;
			case SelectionKind.ByCategory:
				List<EntityBase> categoryEntities = Player.Current.Entities.GetEntities(Category);
				if (categoryEntities.Count > 0) {
					ShowObject(categoryEntities, _scaleUp: true);
				} else {
					ShopWindow.Show(Category);
				}
				break;
		}
	}
}
