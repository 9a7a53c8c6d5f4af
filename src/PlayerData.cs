using System;
using System.Collections.Generic;
using Mimenia.SDK;
using JetBrains.Annotations;

using UnityEngine;

/// <inheritdoc />
/// <summary>
/// PlayerData class but it can be serialized.
/// </summary>
// ReSharper disable once ClassNeverInstantiated.Global
public class PlayerData : PlayerStored {
    
    /// <summary>
    /// Key for collecting data related to (this) class when illustrating campaign data.
    /// </summary>
    public const string NameShort = "cdt";
    
    /// <summary>
    /// Nice name for collecting data related to (this) class when illustrating campaign data.
    /// </summary>
    public const string NameFull = "Custom Data";

    /// <summary>
    /// Device-wide data lives in PlayerPrefs under this key, shared by every player object rather
    /// than stored with one player.
    /// </summary>
    private const string GlobalKey = "cdt_global";
    
    /// <summary>
    /// Static, so a subscription covers every player instance; keys are unique and a second
    /// subscribe with the same key is refused.
    /// </summary>
    private static readonly Dictionary<string, Serializator>
        CustomSerializers = new Dictionary<string, Serializator>();

    private static readonly Dictionary<string, GlobalSerializatorDelegate<object>>
        CustomGlobalSerializers = new Dictionary<string, GlobalSerializatorDelegate<object>>();

    private static JsonObject _currentGlobalData;

    private JsonObject currentData = new JsonObject();
    
    /// <summary>
    /// Wraps typed hooks as object-typed ones so hooks of different types can share one dictionary.
    /// </summary>
    private class Serializator {
        public bool CallBeforeDeserialize;
        public SerializatorDelegate<object> Serialize;
        public DeserializatorDelegate<object> Deserialize;

        public Serializator(SerializatorDelegate<object> _serialize, DeserializatorDelegate<object> _deserialize, bool _callBeforeDeserialize = false) {
            Serialize = _serialize;
            Deserialize = _deserialize;
            CallBeforeDeserialize = _callBeforeDeserialize;
        }
    }

    public delegate void DeserializatorDelegate<in T>(Player _player, T _data);
    public delegate T SerializatorDelegate<out T>(Player _player);
    public delegate T GlobalSerializatorDelegate<out T>();

    /// <summary>
    /// Subscribe custom data serialization/deserialization
    /// </summary>
    /// <typeparam name="T">Type of data</typeparam>
    /// <param name="_key">Unique key</param>
    /// <param name="_onSerialize"></param>
    /// <param name="_onDeserialize"></param>
    /// <param name="_callBeforeDeserialize">Execute OnDeserialize before all data deserialized. Use this if you want prepare something before other modules deserialized</param>
    /// <returns></returns>
    public static bool SerializationSubscribe<T>(string _key, SerializatorDelegate<T> _onSerialize, DeserializatorDelegate<T> _onDeserialize, bool _callBeforeDeserialize = false) {
        // A duplicate key returns false and leaves the first subscription in place; the new hooks
        // are dropped.
        if (CustomSerializers.ContainsKey(_key)) {
            return false;
        }

        CustomSerializers.Add(_key, new Serializator(
            _onSerialize != null
                ? (_player) => _onSerialize(_player)
                : (SerializatorDelegate<object>) null,
            _onDeserialize != null
                ? (_player, _data) => _onDeserialize(_player, _data.Cast<T>())
                : (DeserializatorDelegate<object>) null,
            _callBeforeDeserialize
        ));
        // A module that subscribes after the current player has loaded would miss the load pass,
        // so its deserialize hook runs at once with the stored value.
        if (Player.Current && Player.Current.Loaded) {
            _onDeserialize?.Invoke(Player.Current, PlayerData.Get<T>(_key));
        }

        return true;
    }

    /// <summary>
    /// Unsubscribe custom data serialization/deserialization
    /// </summary>
    /// <param name="_key">Unique key</param>
    public static void SerializationUnsubscribe(string _key) {
        CustomSerializers.Remove(_key);
    }

    /// <summary>
    /// A null player means the current one; the result is null if that player has no PlayerData
    /// component.
    /// </summary>
    protected static PlayerData Get(Player _player = null) {
        if (!_player) {
            _player = Player.Current;
        }

        return _player.GetComponent<PlayerData>();
    }

    /// <summary>
    /// Clear data
    /// </summary>
    /// <param name="_key">Null for clear all</param>
    public static void ClearData(string _key = null, Player _player = null) {
        var playerData = Get(_player);
        if (!playerData) {
            return;
        }
        if (_key != null) {
            playerData.currentData.Remove(_key);
        } else {
            playerData.currentData.Clear();
        }
    }

    /// <summary>
    /// Get stored data
    /// </summary>
    /// <param name="_key">Unique key</param>
    /// <param name="_refresh">Execute custom serializator if exists (has subscription). This will refresh the data as without refresh it just returns stored value</param>
    /// <typeparam name="T">Type of data</typeparam>
    [CanBeNull]
    public static T Get<T>(string _key, bool _refresh = false, Player _player = null) {
        if (!_player) {
            _player = Player.Current;
        }
        var playerData = Get(_player);
        if (!playerData) {
            return default;
        }

        // Without refresh this returns the last stored or loaded value, even when a serializer is
        // registered for the key.
        if (!_refresh) {
            return playerData.currentData.Get<T>(_key);
        }
        // With refresh, a registered serializer's live value is returned but not written back into
        // the stored data.
        var serializer = CustomSerializers.ContainsKey(_key) ? CustomSerializers[_key] : null;
        // A key subscribed with only a deserialize hook has no live value, so the stored one is returned.
        if (serializer != null && serializer.Serialize != null) {
            return serializer.Serialize(_player).Cast<T>();
        }

        return playerData.currentData.Get<T>(_key);
    }

    /// <summary>
    /// Set stored data
    /// </summary>
    /// <param name="_key">Unique key</param>
    /// <param name="_object">JSON serializable item</param>
    public static void Set(string _key, object _object, Player _player = null) {
        var playerData = Get(_player);
        if (!playerData) {
            return;
        }
        playerData.currentData[_key] = _object;
    }
    
    /// <summary>
    /// Every serialize hook overwrites its key in the stored data, so values set by hand under a
    /// subscribed key are replaced on save.
    /// </summary>
    public override JsonObject Serialize() {
        foreach (var serializator in CustomSerializers) {
            if (serializator.Value.Serialize != null) {
                currentData.Replace(serializator.Key, serializator.Value.Serialize(Player));
            }
        }

        try {
            // Device-wide data is written only while saving the current player, not a visited
            // friend's.
            if (Player.IsCurrent()) {
                SerializeGlobal();
            }
        } catch (Exception) {
            Debug.LogError("Failed to encode to JSON. Custom structures and classes can't be serialized - use JsonObjects and JsonArrays instead.");
            return currentData;
        }
        return currentData;
        
    }
    
    public override void BeforeDeserialize(JsonObject _data) {
        DeserializePass(_data, true);
    }
    
    public override void Deserialize(JsonObject _data) {
        DeserializePass(_data, false);
    }

    /// <summary>
    /// Runs twice per load: hooks flagged CallBeforeDeserialize in the early pass, all others in
    /// the main pass.
    /// </summary>
    private void DeserializePass(JsonObject _data, bool _isBeforeDeserialize) {
        var serializationErrors = string.Empty;
        // Adopts the incoming object as the stored data before any hook runs, so hooks that read
        // stored values see the loaded data.
        currentData = _data;
        foreach (var serializator in CustomSerializers) {
            if (serializator.Value.CallBeforeDeserialize != _isBeforeDeserialize) {
                continue;
            }
            try {
                if (serializator.Value.Deserialize != null) {
                    // A hook whose key is absent, or gets null data, still runs with null so it
                    // can reset its state.
                    serializator.Value.Deserialize(Player, _data != null && _data.ContainsKey(serializator.Key) ? _data[serializator.Key] : null);
                }
            } catch (Exception e) {
                serializationErrors += $"Error deserializing {serializator.Key}: {e.Message}\n{e.StackTrace}\n";
            }
        }
            
        // A null load leaves an empty object, so later Get and Set calls never hit null data.
        if (currentData == null) {
            currentData = new JsonObject();
        }

        if (serializationErrors != string.Empty) {
            throw new Exception(serializationErrors);
        }
    }
    
    #region Global::
    
    /// <summary>
    /// Loaded lazily from PlayerPrefs on first access; the finally block falls back to an empty
    /// object when parsing returns null.
    /// </summary>
    private static JsonObject currentGlobalData {
        get {
            if (_currentGlobalData == null) {
                try {
                    if (PlayerPrefs.HasKey(GlobalKey)) {
                        _currentGlobalData = JsonObject.FromJson(PlayerPrefs.GetString(GlobalKey));
                    } else {
                        _currentGlobalData = new JsonObject();
                    }
                } finally {
                    if (_currentGlobalData == null) {
                        _currentGlobalData = new JsonObject();
                    }
                }
            }
            return _currentGlobalData;
        }
    }

    /// <summary>
    /// Subscribe for global custom data serialization
    /// </summary>
    /// <typeparam name="T">Type of data</typeparam>
    /// <param name="_key">Unique key</param>
    /// <param name="_onSerialize"></param>
    /// <returns></returns>
    public static T GlobalSerializationSubscribe<T>(string _key, GlobalSerializatorDelegate<T> _onSerialize) {
        if (CustomGlobalSerializers.ContainsKey(_key)) {
            return GetGlobal<T>(_key);
        }
        // AddOnce keeps the first global hook registered for a key.
        CustomGlobalSerializers.AddOnce(_key, _onSerialize != null
                ? () => _onSerialize()
                : (GlobalSerializatorDelegate<object>) null
        );

        return GetGlobal<T>(_key);
    }

    /// <summary>
    /// Unsubscribe from global custom data
    /// </summary>
    /// <param name="_key">Unique key</param>
    public static void GlobalSerializationUnsubscribe(string _key) {
        CustomGlobalSerializers.Remove(_key);
    }

    public static void ClearGlobalData(string _key = null) {
        // With global data never loaded and none stored there is nothing to clear; stored data is
        // loaded first, so the clear reaches the prefs at the next save.
        if (_currentGlobalData == null && !PlayerPrefs.HasKey(GlobalKey)) {
            return;
        }
        if (_key != null) {
            currentGlobalData.Remove(_key);
        } else {
            currentGlobalData.Clear();
        }
    }

    [CanBeNull]
    public static T GetGlobal<T>(string _key, bool _refresh = false) {
        if (!_refresh) {
            return currentGlobalData.Get<T>(_key);
        }
        var serializer = CustomGlobalSerializers.ContainsKey(_key) ? CustomGlobalSerializers[_key] : null;
        if (serializer != null) {
            return serializer().Cast<T>();
        }
        return currentGlobalData.Get<T>(_key);
    }
    
    public static void SetGlobal(string _key, object _object) {
        currentGlobalData[_key] = _object;
    }

    private static void SerializeGlobal() {
        // Skips the PlayerPrefs write when global data was never loaded, so stored prefs are not
        // replaced by an empty object.
        if (_currentGlobalData == null) {
            return;
        }
        
        // Try to refresh every GlobalSerializatorDelegate (see GlobalSerializationSubscribe)
        foreach (var serializator in CustomGlobalSerializers) {
            if (serializator.Value != null) {
                currentGlobalData.Replace(serializator.Key, serializator.Value());
            }
        }
        
        PlayerPrefs.SetString(GlobalKey, currentGlobalData.ToJson());
    }
    
    #endregion
}
