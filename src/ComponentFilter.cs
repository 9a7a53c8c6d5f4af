/*
 * Declares the filter component, an empty per-entity data class, and the settings object that
 * holds the filters' data. The settings keep two lists: CurrentFilters pairs a filter with its
 * global data, and FilterDataLocal holds local data objects, each with an Owner filter. Typed
 * lookups scan these lists and return the first entry of the requested type. OnDestroy frees the
 * data objects the settings hold.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Mimenia.SDK.Entities;

[ExecuteInEditMode]
public class ComponentFilter : ComponentBase<ComponentFilterSettings, ComponentFilterData>
{
    /// <summary>
    /// The settings read this list through their Filters property, going by way of OwnerCast.
    /// </summary>
    public List<FilterBase> Filters = new List<FilterBase>();

    public GUIContent[] FilterNames = new GUIContent[0];

    public override string NameShort()
    {
        return "FLT";
    }

    public override string NameFull()
    {
        return "Filter";
    }

    private void OnEnable()
    {
    }
}

public class ComponentFilterData : ComponentDataBase<ComponentFilter, ComponentFilterSettings>
{
}

public class ComponentFilterSettings : ComponentSettingsBase
{
    /// <summary>
    /// Casts the generic Owner to ComponentFilter, so an invalid cast is thrown if these settings
    /// belong to another component type.
    /// </summary>
    protected ComponentFilter OwnerCast
    {
        get { return (ComponentFilter) Owner; }
    }

    protected List<FilterBase> Filters
    {
        get { return OwnerCast.Filters; }
    }

    [SerializeField]
    [SettingCategoryGlobal]
    protected List<FilterWithData> CurrentFilters = new List<FilterWithData>();

    [SerializeField]
    protected List<FilterLocalData> FilterDataLocal = new List<FilterLocalData>();

    private void OnDestroy()
    {
        foreach (FilterLocalData fl in FilterDataLocal)
        {
            fl.Destroy();
        }

        // Global data is destroyed only when this object is the default settings of its own
        // category; GetDefaults creates that default if it does not exist yet.
        if (ReferenceEquals(this, Owner.GetDefaults(GetCategory())))
        {
            foreach (FilterWithData fl in CurrentFilters)
            {
                fl.Global.Destroy();
            }
        }
    }

    [CanBeNull]
    public TFilterSettings GetGlobal<TFilterSettings>()
        where TFilterSettings : FilterGlobalData
    {
        foreach (FilterWithData data in CurrentFilters)
        {
            // The as cast also matches subclasses, so the first entry that is TFilterSettings or
            // derives from it is returned; with no match the result is null.
            TFilterSettings ret = data.Global as TFilterSettings;
            if (ret != null)
            {
                return ret;
            }
        }

        return default(TFilterSettings);
    }

    [CanBeNull]
    public TFilterData GetValue<TFilterData>()
        where TFilterData : FilterLocalData
    {
        foreach (FilterLocalData value in FilterDataLocal)
        {
            TFilterData ret = value as TFilterData;
            if (ret != null)
            {
                return ret;
            }
        }

        return default(TFilterData);
    }

    public FilterLocalData[] GetValues()
    {
        // Returns a copy, so adding to or removing from the array leaves FilterDataLocal
        // unchanged.
        return FilterDataLocal.ToArray();
    }

    public FilterGlobalData[] GetGlobals()
    {
        FilterGlobalData[] ret = new FilterGlobalData[CurrentFilters.Count];
        for (int i = CurrentFilters.Count - 1; i >= 0; i--)
        {
            ret[i] = CurrentFilters[i].Global;
        }

        return ret;
    }

    private int FindLocalIndex(FilterBase _filter)
    {
        // Scans from the end so that removing a null entry does not shift the indices still to be
        // visited; returns -1 if no entry belongs to _filter.
        for (int i = FilterDataLocal.Count - 1; i >= 0; i--)
        {
            FilterLocalData current = FilterDataLocal[i];
            if (current == null)
            {
                FilterDataLocal.RemoveAt(i);
                continue;
            }

            if (FilterDataLocal[i].Owner == _filter)
            {
                return i;
            }
        }
        return -1;
    }

    [Serializable]
    protected class FilterWithData
    {
        public FilterBase Filter;
        public FilterGlobalData Global;

        public FilterWithData(FilterBase _filter, FilterGlobalData _data)
        {
            Filter = _filter;
            Global = _data;
        }
    }
}
