using Mimenia.SDK;

/// <summary>
/// The clickers' state of one player (clickers save nothing themselves): kept as it was loaded, and saved back.
/// </summary>
public class ClickerSavedata : PlayerStored
{
	public const string NameShort = "clk";
	public const string NameFull = "Clickers";

	private JsonObject data;

	public override JsonObject Serialize()
	{
		return data;
	}

	public override void Deserialize(JsonObject _data)
	{
		data = _data;
	}
}
