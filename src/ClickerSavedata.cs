using System.Collections.Generic;
using Mimenia.SDK;

/// <summary>
/// The clickers' state of one player: the ids of the clicker entities that are active (clickers save nothing
/// themselves) and the time (Clocks.time) when the next clicker becomes active.
/// </summary>
public class ClickerSavedata : PlayerStored
{
	public const string NameShort = "clk";
	public const string NameFull = "Clickers";

	public List<ushort> ActiveClickers = new List<ushort>();

	public long NextActivation;

	public override JsonObject Serialize()
	{
		JsonArray active = new JsonArray(ActiveClickers.Count);
		foreach (ushort id in ActiveClickers)
		{
			active.Add(id);
		}
		return new JsonObject { { "a", active }, { "n", NextActivation } };
	}

	public override void Deserialize(JsonObject _data)
	{
		ActiveClickers.Clear();
		NextActivation = 0;
		if (_data == null)
		{
			return;
		}
		foreach (object id in _data.Get<JsonArray>("a", new JsonArray()))
		{
			ActiveClickers.Add(id.Cast<ushort>());
		}
		NextActivation = _data.Get("n", 0L);
	}
}
