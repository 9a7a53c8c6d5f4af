/*
 * Declares the named, typed value slots that a values filter shares across all its local data.
 * Each ValueSetting pairs a name with a ValueType and derives both the fallback value and the
 * runtime type for that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FilterValuesGlobalData : FilterGlobalData
{
    [Serializable]
    public class ValueSetting
    {
        public string Name;
        [SerializeField] private ValueType type;

        /// <summary>
        /// A new setting starts with an empty name and the Int type.
        /// </summary>
        public ValueSetting()
        {
            Name = string.Empty;
            Type = ValueType.Int;
        }

        public ValueType Type
        {
            get { return type; }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// String, Item, Entity and Object default to null; Int and Float are boxed anew on each
        /// read, so two reads give distinct objects, which matters to the reference check in the
        /// local data's Serialize.
        /// </summary>
        public object Default
        {
            get
            {
                switch (Type)
                {
                    case ValueType.Int:
                        return 0;
                    case ValueType.String:
                        return null;
                    case ValueType.Bool:
                        return false;
                    case ValueType.Float:
                        return 0F;
                }

                return null;
            }
        }

        /// <summary>
        /// Item and Entity map to their data types and Object to any Unity object; a value outside
        /// the enum yields null.
        /// </summary>
        public Type CastType
        {
            get
            {
                switch (Type)
                {
                    case ValueType.Int:
                        return typeof(int);
                    case ValueType.String:
                        return typeof(string);
                    case ValueType.Item:
                        return typeof(ItemData);
                    case ValueType.Entity:
                        return typeof(EntityData);
                    case ValueType.Bool:
                        return typeof(bool);
                    case ValueType.Float:
                        return typeof(float);
                    case ValueType.Object:
                        return typeof(UnityEngine.Object);
                }
                return null;
            }
        }
    }

    public List<ValueSetting> ValueNames = new List<ValueSetting>();

    public enum ValueType
    {
        Int,
        String,
        Item,
        Entity,
        Bool,
        Float,
        Object
    }
}
