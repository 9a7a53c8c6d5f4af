/*
 * Saves zone progress in player data as an array o of Area.Serialize entries. Loading resets every
 * zone, applies the saved entries and then runs AreaManager.Apply. Data for the current player is
 * kept so that OnActivated can replay it.
 */
using Mimenia.SDK;

public class AreaSavedata : PlayerStored
{ 
    public const string NameShort = "zn";
    public const string NameFull = "Zones";

    private JsonObject currentData;

    public override void Deserialize(JsonObject _data)
    {
        if (Player.Active.IsCurrent())
        {
            currentData = _data;
        }

        foreach (Area _area in AreaManager.instance.Areas)
        {
            _area.BeforeDeserialize();
        }

        // With missing or null data, zones are still reset, leaving only the default ones open.
        if (_data?.Get("o", (JsonArray)null) is JsonArray data)
        {
            for (int i = data.Count - 1; i >= 0; i--)
            {
                Area.Deserialize(data[i]);
            }
        }

        AreaManager.instance.Apply();
    }

    public override JsonObject Serialize()
    {
        JsonObject _data;
        JsonArray _array = new JsonArray();

        foreach (Area _area in AreaManager.instance.Areas)
        {
            _data = _area.Serialize();
            if (_data != null) _array.Add(_data);
        }

        // Returns null when no zone has anything to save.
        if (_array.Count == 0) return null;
            _data = new JsonObject();
        _data["o"] = _array;
        if (Player.Active.IsCurrent()) currentData = _data;

        return _data;
    }

    public override void OnActivated()
    {
        Deserialize(currentData);
    }
}
