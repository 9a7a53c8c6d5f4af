/*
 * A replay record holds device and screen details, the game clock, the random seed, the bundle
 * revision, a base64 copy of the save and the base64 zipped input stream. ReadSettings fills most
 * of these fields from the running game. Serialize and Deserialize map the fields to short JSON
 * keys.
 */
using System;

using Mimenia.SDK;
using Mimenia.SDK.Tools;

using UnityEngine;

public class Replay : ISerializable<JsonObject>
{
    public DateTime Time;
    public string DeviceModel;
    public int DeviceRAM;

    public int DeviceScreenWidth;
    public int DeviceScreenHeight;
    public float DeviceDPI;

    public long PlayTime;
    public int SessionIndex;

    public int DayIndex;
    public string Savedata;

    public int RandomSeed;
    public int Revision;

    public string Stream;

    public void ReadSettings()
    {
        DeviceModel = SystemInfo.deviceModel;
        DeviceRAM = SystemInfo.systemMemorySize;
        DeviceScreenWidth = Screen.width;
        DeviceScreenHeight = Screen.height;
        DeviceDPI = Screen.dpi;
        Time = DateTime.Now;
        // For recordings started after a load, ReplayManager overwrites this with the seed
        // captured just before that load.
        RandomSeed = global::Random.seed;
        Revision = Mimenia.SDK.Config.CurrentBundle.revision;
        // The save without its replays, which hold the saves before it: a recording plays back on the town alone.
        zipLoader save = new zipLoader();
        save.loadFromPref("CityBuilderFile", "data_0");
        save.loaded.Remove(ReplayManager.NameShort);
        // The remaining entries are zipped again and stored as base64 text so the save fits in a
        // JSON string.
        Savedata = Convert.ToBase64String(save.getZip("CityBuilderFile", save.loaded));
        PlayTime = Clocks.totalTimeInGame;
    }

    public JsonObject Serialize()
    {
        JsonObject data = new JsonObject();
        data["m"] = DeviceModel;
        data["r"] = DeviceRAM;
        data["w"] = DeviceScreenWidth;
        data["h"] = DeviceScreenHeight;
        data["d"] = DeviceDPI;
        data["p"] = PlayTime;
        data["s"] = SessionIndex;
        data["v"] = Revision;
        data["sd"] = RandomSeed;
        data["sv"] = Savedata;
        data["st"] = Stream;
        // ToBinary keeps the DateTimeKind, so FromBinary reads back the same local time. A missing
        // "t" yields 0, which FromBinary turns into DateTime.MinValue.
        data["t"] = Time.ToBinary();
        return data;
    }

    public void Deserialize(JsonObject _data)
    {
        _data.Get("m", ref DeviceModel);
        _data.Get("r", ref DeviceRAM);
        _data.Get("w", ref DeviceScreenWidth);
        _data.Get("h", ref DeviceScreenHeight);
        _data.Get("d", ref DeviceDPI);
        _data.Get("p", ref PlayTime);
        _data.Get("s", ref SessionIndex);
        _data.Get("v", ref Revision);
        _data.Get("sd", ref RandomSeed);
        _data.Get("sv", ref Savedata);
        _data.Get("st", ref Stream);
        Time = DateTime.FromBinary(_data.Get("t", 0L));
    }
}
