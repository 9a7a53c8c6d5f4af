/// <summary>
/// Null-safe reads from a JsonObject: a missing object or key gives the default.
/// </summary>
public static class JSONHelper
{
    public static T Get<T>(JsonObject _data, string _key, T _default = default)
    {
        return _data == null ? _default : _data.Get(_key, _default);
    }

    public static void Get<T>(JsonObject _data, string _key, ref T _field)
    {
        if (_data != null)
            _data.Get(_key, ref _field);
    }
}

/// <summary>
/// Something that saves itself to T (a JsonObject) and loads back from it.
/// </summary>
public interface ISerializable<T>
{
    T Serialize();
    void Deserialize(T _data);
}
