/*
 * Stores per-entry values by name in a dictionary that Unity does not serialize. Before
 * serialization the values are flattened into one list per storage type, plus an array of
 * references giving each value's type, key and position. After deserialization those references
 * rebuild the dictionary and are then discarded. Reading or writing a whole value set follows the
 * order of settings in the global values data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class FilterValuesLocalData : FilterLocalData, ISerializationCallbackReceiver
{
    [Serializable]
    class Reference
    {
        public FilterValuesGlobalData.ValueType Type;
        public string Key;
        /// <summary>
        /// Index into the list selected by Type, stored as a byte.
        /// </summary>
        public byte Pos;

        public Reference(FilterValuesGlobalData.ValueType _type, string _key, int _pos)
        {
            Type = _type;
            Key = _key;
            Pos = (byte)_pos;
        }
    }

    [SerializeField] private List<int> ints;
    [SerializeField] private List<string> strings;
    [SerializeField] private List<bool> bools;
    [SerializeField] private List<float> floats;
    [SerializeField] private List<Object> objects;
    [SerializeField] private Reference[] refs;

    private Dictionary<string, object> ValuesDict = new Dictionary<string, object>();

    public T GetValue<T>(string _key, T _default = default(T))
    {
        if (ValuesDict.ContainsKey(_key))
        {
            // A present key is cast with default(T) as fallback, not with the caller's default.
            return ValuesDict[_key].Cast<T>(default(T));
        }

        return _default;
    }

    public void SetValue<T>(string _key, T _value)
    {
        ValuesDict.Replace(_key, _value);
    }

    public List<object> GetValues()
    {
        List<object> list = new List<object>();

        // Globals must be values global data: another type makes the cast throw, and null fails
        // when the settings are read.
        FilterValuesGlobalData globals = (FilterValuesGlobalData)Globals;

        foreach (FilterValuesGlobalData.ValueSetting setting in globals.ValueNames)
        {
            list.Add(GetValue(setting.Name, setting.Default));
        }

        return list;
    }

    /// <summary>
    /// Values pair with settings by position; a list shorter than the settings throws, and two
    /// settings with one name make Add throw.
    /// </summary>
    public void SetValues(List<object> _list)
    {
        ValuesDict.Clear();

        FilterValuesGlobalData globals = (FilterValuesGlobalData)Globals;

        int index = 0;

        foreach (FilterValuesGlobalData.ValueSetting setting in globals.ValueNames)
        {
            ValuesDict.Add(setting.Name, _list[index++]);
        }
    }

    private IList GetList(FilterValuesGlobalData.ValueType _type)
    {
        IList list = null;

        switch (_type)
        {
            case FilterValuesGlobalData.ValueType.Bool:
                list = bools;
                break;
            case FilterValuesGlobalData.ValueType.Int:
                list = ints;
                break;
            case FilterValuesGlobalData.ValueType.Float:
                list = floats;
                break;
            case FilterValuesGlobalData.ValueType.String:
                list = strings;
                break;
            case FilterValuesGlobalData.ValueType.Item:
            // Item, Entity and Object values all share the one objects list.
            case FilterValuesGlobalData.ValueType.Entity:
            case FilterValuesGlobalData.ValueType.Object:
                list = objects;
                break;
        }

        return list;
    }

    private void Serialize()
    {
        (ints ?? (ints = new List<int>())).Clear();
        (strings ?? (strings = new List<string>())).Clear();
        (objects ?? (objects = new List<Object>())).Clear();
        (bools ?? (bools = new List<bool>())).Clear();
        (floats ?? (floats = new List<float>())).Clear();

        FilterValuesGlobalData globals = Globals as FilterValuesGlobalData;

        // Without values global data no setting is declared, so no value is flattened; the refs are
        // dropped with the lists so a later deserialize keeps the dictionary as it is.
        if (globals == null)
        {
            refs = null;
            return;
        }

        // One slot per setting; slots for skipped settings stay null. Example: settings A Int, B
        // String, C Int with A 5, B unset, C 7 give ints [5, 7] and refs [Int A 0, null, Int C 1].
        refs = new Reference[globals.ValueNames.Count];


        // Starts at -1 so the pre-increment keeps settingIndex equal to the index of the current setting even
        // when the loop continues early.
        int settingIndex = -1;

        foreach (FilterValuesGlobalData.ValueSetting setting in globals.ValueNames)
        {
            settingIndex++;
            object defaultValue = setting.Default;
            object value = GetValue(setting.Name, defaultValue);
            
            // Reference check: a missing key returns defaultValue itself and is skipped, while a
            // stored Int or Float is never that freshly boxed default, so it is written even when
            // it equals 0.
            if (value == defaultValue)
            {
                continue;
            }

            IList list = GetList(setting.Type);

            if (list == null)
            {
                continue;
            }

            refs[settingIndex] = new Reference(setting.Type, setting.Name, list.Count);
            list.Add(value);
        }
    }

    private void Deserialize()
    {
        if (refs == null || refs.Length == 0)
        {
            return;
        }

        // A fresh dictionary replaces the old one only when refs has entries; a repeated key makes
        // Add throw.
        ValuesDict = new Dictionary<string, object>(refs.Length);
        
        for (int i = refs.Length - 1; i >= 0; i--)
        {
            Reference reference = refs[i];
            if (string.IsNullOrEmpty(reference.Key))
            {
                continue;
            }

            IList list = GetList(reference.Type);

            // A position past the end of its list leaves that key out.
            if (list != null && list.Count > reference.Pos)
            {
                ValuesDict.Add(reference.Key, list[reference.Pos]);
            }
        }
        // With refs cleared, a later call before new data arrives returns early and keeps the
        // dictionary.
        refs = null;
    }

    public void OnBeforeSerialize()
    {
        Serialize();
    }

    public void OnAfterDeserialize()
    {
        Deserialize();
    }
}
