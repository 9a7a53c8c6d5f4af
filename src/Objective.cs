using System;

/// <summary> The target of a quest step (QuestLogic<T>.Obj), picked when the quest is given and saved with it. </summary>
[Serializable]
public class Objective
{
	public virtual void OnGenerate() { }

	public virtual JsonObject Serialize()
	{
		return new JsonObject();
	}

	public virtual void Deserialize(JsonObject _data) { }
}
