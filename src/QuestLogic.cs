using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// One step of a quest act (QuestActions): while its act runs it listens to the game's events, reports its
/// progress through onProgressUpdate and completes; its progress is saved with the quest (Serialize).
/// Hooks: OnGenerate when the quest is given; OnQuestBegin, OnBegin, OnStart when the act begins (OnStart
/// completes at once a step whose saved progress already meets its target); OnEnd when the step ends;
/// OnQuestEnd when its act stops; OnOwnerEnd when its act is finished and rewarded.
/// </summary>
public abstract class QuestLogic : TutorialStage
{
	[NonSerialized]
	public Action onProgressUpdate;

	public QuestActions OwnerActions => Owner as QuestActions;

	public void Generate()
	{
		OnGenerate();
	}

	protected sealed override void Begin()
	{
		OnQuestBegin();
		OnBegin();
		OnStart();
	}

	protected sealed override void End()
	{
		OnEnd();
	}

	/// <summary> The act stops; _finished when it was completed and rewarded. </summary>
	internal void QuestEnd(bool _finished)
	{
		if (IsPlaying)
		{
			StageEnd();
		}
		OnQuestEnd();
		if (_finished)
		{
			OnOwnerEnd();
		}
	}

	/// <summary> A step of an act finished earlier (a loaded quest). </summary>
	internal void SetDone()
	{
		IsComplete = true;
	}

	protected virtual void OnGenerate() { }
	protected virtual void OnQuestBegin() { }
	protected virtual void OnBegin() { }
	protected virtual void OnStart() { }
	protected virtual void OnEnd() { }
	protected virtual void OnQuestEnd() { }
	protected virtual void OnOwnerEnd() { }

	/// <summary> A quest that cannot be done or is too easy now is not given. </summary>
	public virtual bool ShouldAbandon()
	{
		return false;
	}

	public override int GetCost()
	{
		return 1;
	}

	/// <summary> Items given for this step on top of the quest's own reward. </summary>
	public virtual Item[] GetBonusReward()
	{
		return new Item[0];
	}

	public abstract QuestActions.Objective GetObjectivesInfo();

	/// <summary> Editor check: empty when the step is set up right, otherwise the problems. </summary>
	public virtual string GetObjectivesCorrect()
	{
		return string.Empty;
	}

	/// <summary> Points the player to where the step is done. </summary>
	public virtual void Show() { }

	public virtual JsonObject Serialize()
	{
		return new JsonObject();
	}

	public virtual void Deserialize(JsonObject _data) { }

	protected string GetItemHint(ItemData _item)
	{
		return Language.Get(_item.name + "_hint");
	}

	protected void ShowObject(GameObject _object)
	{
		if (_object != null)
		{
			GameCamera.instance.Show(_object.transform.position);
		}
	}

	protected void ShowObject(EntityBase _entity, bool _scaleUp)
	{
		if (_entity == null)
		{
			return;
		}
		GameCamera.instance.Show(_entity.ViewObjectWorldPosition);
		if (_scaleUp && _entity.ViewObjectTransform != null)
		{
			_entity.ViewObjectTransform.localScale *= 1.2f;
			Player.Current.CallTimeout(() => { if (_entity.ViewObjectTransform != null) _entity.ViewObjectTransform.localScale /= 1.2f; }, 0.3f);
		}
	}

	/// <summary> Shows the first of the entities. </summary>
	protected void ShowObject(List<EntityBase> _entities, bool _scaleUp)
	{
		if (_entities.Count > 0)
		{
			ShowObject(_entities[0], _scaleUp);
		}
	}

	/// <summary> Shows the player's entity of this kind, if there is one. </summary>
	protected void ShowObject(EntityData _data)
	{
		ShowObject(Player.Current.Entities.GetEntity(_data), false);
	}
}

/// <summary> A quest step whose target and progress live in an objective of its own (Obj). </summary>
public abstract class QuestLogic<TObjective> : QuestLogic where TObjective : Objective, new()
{
	public TObjective Obj = new TObjective();

	protected override void OnGenerate()
	{
		Obj.OnGenerate();
	}

	public override JsonObject Serialize()
	{
		JsonObject data = base.Serialize();
		data["o"] = Obj.Serialize();
		return data;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		Obj.Deserialize(_data.Get("o", new JsonObject()));
	}
}
