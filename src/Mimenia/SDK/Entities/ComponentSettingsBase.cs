/*
 * Base class for component settings objects. Each knows its owning component, an optional database
 * entry and a category key, and GetCategory can rebuild the key from the object's name when it is
 * unset. The file also declares the ComponentUpdate attribute that ComponentBase.Init reads, and
 * the SettingCategoryGlobal field marker.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    public class ComponentSettingsBase : ScriptableObject, iComponentSettings
    {
        private static readonly Dictionary<Type, FieldInfo[]> GlobalFields = new Dictionary<Type, FieldInfo[]>();

        [SerializeField] private ScriptableObject owner;

        [CanBeNull]
        [SerializeField]
        private DatabaseEntry data;

        private bool? gotDrawer;

        [SerializeField] private string categoryKey;

        public iComponent Owner
        {
            get { return (iComponent)owner; }
            private set { owner = (ScriptableObject)value; }
        }

        public DatabaseEntry Data
        {
            get { return data; }
        }

        public bool GotDrawer
        {
            get
            {
                if (gotDrawer != null)
                {
                    return gotDrawer.Value;
                }

                // True when the runtime type overrides OnDatabaseGUI; the reflection result is
                // cached in the nullable field.
                gotDrawer = GetType().GetMethod("OnDatabaseGUI").DeclaringType != typeof(ComponentSettingsBase);
                return gotDrawer.Value;
            }
        }

        public void Init(iComponent _owner, DatabaseEntry _data, [NotNull] string _categoryKey)
        {
            Owner = _owner;
            data = _data;
            // OnInit runs before the category key is stored, so the key is still unset during
            // OnInit.
            OnInit();
            categoryKey = _categoryKey;
            EditorTools.SetDirtySafe(this);
        }

        public string GetCategory()
        {
            if (string.IsNullOrEmpty(categoryKey))
            {
                // Names follow prefix_..._NameShort: "def_Weapon_FLT" gives "Weapon", "def_FLT"
                // gives "_global", and "42_FLT" looks up entity 42 and uses its Category. A first
                // part that is not a number makes int.Parse throw.
                string[] nameParts = name.Split('_');
                if (nameParts[0] == "def")
                {
                    categoryKey = nameParts.Length == 3 ? nameParts[1] : "_global";
                }
                else
                {
                    int id = int.Parse(nameParts[0]);
                    EntityData entity = EntityDatabase.instance[id];
                    categoryKey = entity.Category.ToString();
                }
            }

            return categoryKey;
        }

        public void OnGUIChanged()
        {
        }

        protected virtual void OnInit()
        {
        }

        public virtual void OnDatabaseGUI()
        {
        }

        public virtual void OnCategoryGUI()
        {
        }

        public void Destroy()
        {
            Debug.Log("Settings with name " + name + " destroyed.");
            Owner.RemoveSettings(this);
            // Removal from the owner's list comes first; the true argument allows destroying an
            // object stored in an asset.
            DestroyImmediate(this, true);
        }
    }

    /// <summary>
    /// Inherited = false means a subclass of an attributed component does not pick up the
    /// attribute, so Init takes the no-attribute path for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    class ComponentUpdate : System.Attribute
    {
        public UpdateEvent events;

        public ComponentUpdate(UpdateEvent _events)
        {
            events = _events;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    class SettingCategoryGlobal : System.Attribute
    {
    }
}
