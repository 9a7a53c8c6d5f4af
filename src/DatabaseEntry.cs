using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// One entry of a Database: id, name and icon, its category, and the settings that the database's
/// components keep for it.
/// </summary>
public abstract class DatabaseEntry : ScriptableObject
{
    public int id;

    public Sprite icon;

    [SerializeField] private Database owner;

    /// <summary>
    /// Settings of this entry, one per component (GetSettings<T> gives the category default of a component without one here).
    /// </summary>
    [SerializeField] protected List<ScriptableObject> settings = new List<ScriptableObject>();

    public Database Owner
    {
        get => owner;
        set => owner = value;
    }

    public abstract string GetCategoryKey();

    public abstract byte GetCategoryID();

    public abstract void SetCategory(byte _categoryID);

    /// <summary>
    /// The components (iComponent assets) that entries of this kind carry.
    /// </summary>
    public virtual List<ScriptableObject> ComponentList()
    {
        return new List<ScriptableObject>();
    }

    /// <summary>
    /// A copy of this entry under a new id, with copies of its settings.
    /// </summary>
    public virtual DatabaseEntry Duplicate(int _id)
    {
        DatabaseEntry result = Instantiate(this);
        result.id = _id;
        result.name = name;
        result.settings = new List<ScriptableObject>();
        foreach (ScriptableObject s in settings)
        {
            var set = (iComponentSettings)s;
            result.settings.Add((ScriptableObject)set.Owner.DuplicateSettings(set, result));
        }
        return result;
    }

    /// <summary>
    /// The entry's own settings of the component; an entry that has none yet gets them made, as the
    /// editor makes them for each entry of a category that carries the component.
    /// </summary>
    public iComponentSettings GetSettings(iComponent _component)
    {
        foreach (ScriptableObject s in settings)
            if (((iComponentSettings)s).Owner == _component)
                return (iComponentSettings)s;
        iComponentSettings made = _component.MakeSettings(this, owner, GetCategoryKey());
        settings.Add((ScriptableObject)made);
        return made;
    }

    public T GetSettings<T>() where T : class, iComponentSettings
    {
        foreach (ScriptableObject s in settings)
            if (s is T found)
                return found;
        foreach (ScriptableObject c in ComponentList())
            if (c is iComponent component && component.GetDefaults(GetCategoryKey()) is T found)
                return found;
        return null;
    }

    /// <summary>
    /// Binds settings read from data to their component (the settings of the database asset in the editor).
    /// </summary>
    public void AddSettings(iComponentSettings _settings, iComponent _component)
    {
        _settings.Init(_component, this, GetCategoryKey());
        settings.Add((ScriptableObject)_settings);
        EditorTools.AddObjectToAsset((ScriptableObject)_settings, owner);
    }

    /// <summary>
    /// Marks the entry changed, so the editor saves it.
    /// </summary>
    public void SetChanged()
    {
        EditorTools.SetDirtySafe(this);
    }

    /// <summary>
    /// Destroys this entry's own settings (before its category changes; the new category's defaults apply).
    /// </summary>
    protected void SettingsFree()
    {
        foreach (ScriptableObject s in settings)
            ((iComponentSettings)s).Destroy();
        settings.Clear();
    }
}
