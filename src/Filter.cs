/*
 * Generic base for filters that own shared (global) and per-entry (local) data objects, each
 * created as a hidden sub-asset stored inside the filter's own asset and recorded in a serialized
 * list. Static helpers read a database entry's filter settings to fetch its local or global data.
 * Destruction flows inward: a data object's Destroy calls back into its owning filter, which
 * removes it from its list and destroys it. Destroying the filter itself triggers OnDestroy, which
 * tears down every data object still listed.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

public abstract class Filter<TGlobal, TLocal> : FilterBase where TGlobal : FilterGlobalData where TLocal : FilterLocalData
{
    [SerializeField]
    private List<TGlobal> globals = new List<TGlobal>();
    [SerializeField]
    private List<TLocal> locals = new List<TLocal>();


    /// <summary>
    /// Returns null when the entry has no filter settings; otherwise the settings decide which
    /// TLocal value comes back.
    /// </summary>
    public static TLocal GetLocals(DatabaseEntry _data)
    {
        ComponentFilterSettings settings = _data.GetSettings<ComponentFilterSettings>();
        if (settings == null)
        {
            return null;
        }

        return settings.GetValue<TLocal>();
    }

    public static TGlobal GetGlobals(DatabaseEntry _data)
    {
        ComponentFilterSettings settings = _data.GetSettings<ComponentFilterSettings>();
        if (settings == null)
        {
            return null;
        }

        return settings.GetGlobal<TGlobal>();
    }

    #region Create

    private TGlobal CreateGlobal()
    {
        // Filters whose global type is the plain base class keep no global data, so no asset is
        // made for them.
        if (typeof(TGlobal) == typeof(FilterGlobalData))
        {
            return null;
        }

        TGlobal asset = ScriptableObject.CreateInstance<TGlobal>();

        if (asset == null)
        {
            Debug.LogError("Unable to create global filter data");
            return null;
        }

        Debug.Log("New global filter data");

        asset.name = "FGData_" + typeof(TGlobal).Name;
        asset.hideFlags = HideFlags.HideInHierarchy;
        
        // Stored inside the filter's asset, so the data is saved and loaded together with the
        // filter.
        EditorTools.AddObjectToAsset(asset, this);

        globals.Add(asset);

        // Init sets Owner, which the data object's own Destroy needs later.
        asset.Init(this);

        return asset;
    }

    private TLocal CreateLocal()
    {
        TLocal asset = ScriptableObject.CreateInstance<TLocal>();
        if (asset == null)
        {
            Debug.LogError("Unable to create local filter data");
            return null;
        }

        Debug.Log("New local filter data");

        asset.name = "FLData_" + typeof(TLocal).Name;
        asset.hideFlags = HideFlags.HideInHierarchy;
        
        EditorTools.AddObjectToAsset(asset, this);

        locals.Add(asset);

        asset.Init(this);

        return asset;
    }

    #endregion

    #region Destroy

    private void DestroyGlobal(TGlobal _data)
    {
        globals.Remove(_data);

        DestroyImmediate(_data, true);
        Debug.Log("Destroying global filter data");
    }

    private void DestroyLocal(TLocal _data)
    {
        locals.Remove(_data);

        DestroyImmediate(_data, true);
        Debug.Log("Destroying local filter data");
    }

    public void Destroy()
    {
        DestroyImmediate(this, true);
        Debug.Log("Destroying filter");
    }

    private void OnDestroy()
    {
        // Each pass removes index 0 from the list, so the loop ends once the list is empty.
        while (globals.Count > 0)
        {
            DestroyGlobal(globals[0]);
        }

        while (locals.Count > 0)
        {
            DestroyLocal(locals[0]);
        }
    }

    public override void Destroy(ScriptableObject _object)
    {
        if (_object == null)
        {
            return;
        }

        if (_object is TGlobal)
        {
            DestroyGlobal((TGlobal)_object);
            return;
        }
        if (_object is TLocal)
        {
            DestroyLocal((TLocal)_object);
            return;
        }

        DestroyImmediate(_object, true);
        Debug.LogError("Trying to delete unknown filter data.");
    }
    #endregion

}
