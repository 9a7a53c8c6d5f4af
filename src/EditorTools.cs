using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset helpers, runtime side: objects stored inside another object's asset form one group that
/// FindOfType/FindOfTypeAll search (a database with its components and settings). Marking an asset
/// dirty only matters to the editor, which saves it.
/// </summary>
public static class EditorTools
{
    /// <summary>
    /// Each object stored inside an asset, to the asset's main object.
    /// </summary>
    private static readonly Dictionary<Object, Object> mainAsset = new Dictionary<Object, Object>();

    public static void AddObjectToAsset(Object _object, Object _asset)
    {
        mainAsset[_object] = Main(_asset);
    }

    public static void SetDirtySafe(Object _object)
    {
    }

    /// <summary>
    /// The first object of type T in the asset that holds the object (the main object first), or null.
    /// </summary>
    public static T FindOfType<T>(Object _object) where T : class
    {
        foreach (Object o in Group(_object))
            if (o is T found)
                return found;
        return null;
    }

    public static IEnumerable<Object> FindOfTypeAll<T>(Object _object)
    {
        foreach (Object o in Group(_object))
            if (o is T)
                yield return o;
    }

    private static Object Main(Object _object)
    {
        Object main;
        return mainAsset.TryGetValue(_object, out main) ? main : _object;
    }

    private static IEnumerable<Object> Group(Object _object)
    {
        Object main = Main(_object);
        yield return main;
        foreach (var pair in mainAsset)
            if (ReferenceEquals(pair.Value, main) && pair.Key)
                yield return pair.Key;
    }
}
