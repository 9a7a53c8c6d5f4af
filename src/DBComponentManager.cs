/*
 * Keeps the database's components in a hidden sub-asset, with one ComponentLink per component
 * type, each wrapping a ScriptableObject instance stored in the same asset. Create builds the
 * manager and attaches it to the database asset. AddComponent and RequestComponent create links.
 * The RemoveComponent overloads resolve a link, destroy its instance and drop it from the list.
 * Each change marks the manager dirty through EditorTools.SetDirtySafe.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

public class DBComponentManager : ScriptableObject
{
    [SerializeField]
    private List<ComponentLink> _components = new List<ComponentLink>();

    private DBComponentManager()
    {
    }

    public static DBComponentManager Create(Database _db)
    {
        // The constructor is private, so instances can only come from CreateInstance inside this
        // class.
        DBComponentManager result = (DBComponentManager)CreateInstance(typeof(DBComponentManager));
        result.name = "components";
        result.hideFlags = HideFlags.HideInHierarchy;
        EditorTools.AddObjectToAsset(result, _db); //Add new node to db asset

        return result;
    }

    public iComponent AddComponent(Type _type)
    {
        // Only one link is kept per type: a second request logs a warning and returns the existing
        // instance.
        ComponentLink cached = _GetComponent(_type);
        if (cached != null)
        {
            Debug.LogWarning("Component " + cached.ComponentType.Name + " do already exist.");
            return (iComponent)cached.Component;
        }

        ComponentLink link = new ComponentLink(this, _type);
        _components.Add(link);
        EditorTools.SetDirtySafe(this);

        return (iComponent)link.Component;
    }

    public void RemoveComponent<TComp>() where TComp : iComponent
    {
        RemoveComponent(_GetComponent<TComp>());
    }

    public void RemoveComponent(iComponent _component)
    {
        RemoveComponent(_GetComponent(_component));
    }

    public void RemoveComponent(ComponentLink _component)
    {
        if (_component == null)
        {
            return;
        }
        _component.Destroy();
        _components.Remove(_component);
        EditorTools.SetDirtySafe(this);
    }

    private ComponentLink _GetComponent(iComponent _component)
    {
        return _components.Find(t => t.Component == _component);
    }

    private ComponentLink _GetComponent(Type _componentType)
    {
        return _components.Find(t => t.ComponentType == _componentType);
    }

    private ComponentLink _GetComponent<TComp>() where TComp : iComponent
    {
        // This overload compares the exact runtime type, so a subclass of TComp is not found; the
        // Type overload compares the stored ComponentType instead.
        return _components.Find(t => t.Component.GetType() == typeof(TComp));
    }

    public void CheckSelector(List<ScriptableObject> _selected)
    {
        for (int i = 0; i < _selected.Count; i++)
        {
            ScriptableObject comp = _selected[i];
            // Removes selected objects that are null or not backed by a link; i-- keeps the index
            // on the element that moves into the removed slot.
            if (_components.Find(t => t.Component == comp) == null ||
                comp == null)
            {
                _selected.RemoveAt(i--);
            }
        }
    }

    public List<iComponent> GetComponents()
    {
        List<iComponent> result = new List<iComponent>();
        foreach (ComponentLink link in _components)
        {
            result.Add((iComponent)link.Component);
        }
        return result;
    }

    public TComp GetComponent<TComp>()
        where TComp : ScriptableObject, iComponent
    {
        ComponentLink link = _GetComponent<TComp>();
        // The null-conditional gives null when no link matches, so the method returns null rather
        // than throwing.
        return (TComp)(link?.Component);
    }

    public iComponent RequestComponent(Type _type)
    {
        // Get-or-create: if a link for the type exists its instance is returned, otherwise
        // AddComponent creates one.
        ComponentLink link = _GetComponent(_type);
        if (link == null)
        {
            return AddComponent(_type);
        }

        return (iComponent)link.Component;
    }

    [System.Serializable]
    public class ComponentLink
    {
        [SerializeField]
        private Type componentType;

        public ComponentLink(ScriptableObject _owner, Type _componentType)
        {
            ComponentType = _componentType;
            // The instance is named, hidden, dirtied and added to the owner's asset before
            // OnCreate runs, so OnCreate sees a stored, named object.
            Component = CreateInstance(_componentType);

            Component.hideFlags = HideFlags.HideInHierarchy;
            iComponent created = (iComponent)Component;
            Component.name = created.NameShort();
            EditorTools.SetDirtySafe(Component);
            Debug.Log("Component " + created.NameFull() + " created.");
            EditorTools.AddObjectToAsset(Component, _owner); //Add new node to db asset
            created.OnCreate();
        }

        public Type ComponentType
        {
            get
            {
                if (componentType == null)
                {
                    componentType = Component.GetType();
                }

                return componentType;
            }
            set { componentType = value; }
        }

        public ScriptableObject Component;

        public void Destroy()
        {
            Debug.Log("Component " + ((iComponent)Component).NameFull() + " destroyed.");
            // The true argument allows destroying an object that is part of an asset, which every
            // component is after the constructor.
            DestroyImmediate(Component, true);
        }
    }
}
