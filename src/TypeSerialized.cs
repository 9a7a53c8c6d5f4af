using System;
using UnityEngine;

/// <summary>
/// A System.Type kept in serialized data by its assembly-qualified name (or full name).
/// Reads as the Type itself; an empty or unknown name reads as null.
/// </summary>
[Serializable]
public class TypeSerialized
{
    [SerializeField]
    private string typeName;

    [NonSerialized]
    private Type type;

    public Type Type
    {
        get
        {
            if (type == null && !string.IsNullOrEmpty(typeName))
                type = Find(typeName);
            return type;
        }
    }

    public static implicit operator Type(TypeSerialized _type)
    {
        return _type == null ? null : _type.Type;
    }

    private static Type Find(string _name)
    {
        Type result = Type.GetType(_name);
        if (result != null)
            return result;
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            result = assembly.GetType(_name);
            if (result != null)
                return result;
        }
        return null;
    }
}

/// <summary>
/// Limits a TypeSerialized field to subtypes of BaseType (abstract ones only when AllowAbstract).
/// </summary>
public class TypeSerialisedFilterAttribute : PropertyAttribute
{
    public TypeSerialisedFilterAttribute(Type _baseType, bool _allowAbstract)
    {
    }
}
