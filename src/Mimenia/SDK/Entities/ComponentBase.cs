/*
 * Generic base for components stored as ScriptableObjects in a database asset. A component creates
 * and tracks TSettings objects: one global default, one default per category key, and per-entry
 * settings, each added as a sub-asset of the owning Database. At runtime Init sets up subscription
 * delegates from the ComponentUpdate attribute, MakeData builds TData objects that register
 * through Subscribe, and Update drives the per-frame and once-per-second lists. Init must run
 * before data is made, since Subscribe does nothing while no handler has been added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Mimenia.SDK.Items;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    public abstract class ComponentBase<TSettings, TData> : ScriptableObject, iComponent
        where TSettings : ScriptableObject, iComponentSettings
        where TData : iComponentData, new()
    {
        #region Data
        private Action<TData> onSubscribe;
        private Action<TData> onUnsubscribe;

        /// <summary>
        /// Serialized reference; the Owner getter finds the database through EditorTools.FindOfType
        /// when this is null.
        /// </summary>
        [SerializeField] private Database owner;

        /// <summary>
        /// Filled lazily by ExistingSettings with every TSettings that EditorTools.FindOfTypeAll
        /// returns; InitSettings and RemoveSettings keep it current afterwards.
        /// </summary>
        [SerializeField] private List<iComponentSettings> _existingSettings;

        [SerializeField] private ScriptableObject DefaultSettings;

        /// <summary>
        /// DefaultSettings_values and DefaultSettings_keys are parallel lists: the value at index i
        /// is the default settings for the key at index i, and each add or remove touches both.
        /// </summary>
        [SerializeField] private List<ScriptableObject> DefaultSettings_values = new List<ScriptableObject>();

        [SerializeField] private List<string> DefaultSettings_keys = new List<string>();

        /// <summary>
        /// Seconds gathered since the last once-per-second update.
        /// </summary>
        private float timer;
        #endregion
        public abstract string NameShort();
        public abstract string NameFull();
        #region Properties
        /// <summary>
        /// Holds every subscribed data object; listUpdateFrame and listUpdateSecond hold only those
        /// whose component asked for them through ComponentUpdate.
        /// </summary>
        protected readonly List<TData> Objects = new List<TData>();
        private readonly List<TData> listUpdateSecond = new List<TData>();
        private readonly List<TData> listUpdateFrame = new List<TData>();

        public Database Owner
        {
            get
            {
                if (owner == null)
                {
                    owner = EditorTools.FindOfType<Database>(this);
                }

                return owner;
            }
            set
            {
                owner = value;
            }
        }
        public List<iComponentSettings> ExistingSettings
        {
            get
            {
                if (_existingSettings == null)
                {
                    _existingSettings = new List<iComponentSettings>();
                    IEnumerable<UnityEngine.Object> found = EditorTools.FindOfTypeAll<TSettings>(this);

                    foreach (UnityEngine.Object settings in found)
                    {
                        _existingSettings.Add((TSettings)settings);
                    }
                }
                return _existingSettings;
            }
        }
        #endregion
        #region Abstract
        protected virtual void OnInit() { }

        protected virtual void OnUpdate() { }
        #endregion
        #region Settings
        public iComponentSettings GetDefaults(string _key)
        {
            ScriptableObject def;
            int index = DefaultSettings_keys.IndexOf(_key);

            if (index < 0)
            {
                // For example, key "Weapon" gives settings named "def_Weapon_" plus NameShort,
                // with category "Weapon". With null data MakeSettings does not call back into
                // GetDefaults, so this cannot recurse.
                def = (TSettings)MakeSettings(null, Owner, "def_" + _key, _key);
                DefaultSettings_values.Add(def);
                DefaultSettings_keys.Add(_key);
                EditorTools.SetDirtySafe(this);
            }
            else
            {
                def = DefaultSettings_values[index];
            }
            return (TSettings)def;
        }
        public iComponentSettings GetDefaults()
        {
            if (DefaultSettings == null)
            {
                // Named "def_" plus NameShort with category "_global"; it is created on first
                // request and reused after that.
                DefaultSettings = (TSettings)MakeSettings(null, Owner, "def", "_global");
                EditorTools.SetDirtySafe(this);
            }
            return (TSettings)DefaultSettings;
        }

        public void ClearDefaults(string _key)
        {
            int index = DefaultSettings_keys.IndexOf(_key);

            if (index >= 0)
            {
                // Destroying the settings also removes them from ExistingSettings through
                // RemoveSettings; the two RemoveAt calls keep the parallel lists aligned.
                GetDefaults(_key).Destroy();
                DefaultSettings_values.RemoveAt(index);
                DefaultSettings_keys.RemoveAt(index);
            }
        }

        public List<iComponentSettings> GetSettings()
        {
            return ExistingSettings;
        }
        public List<iComponentSettings> GetSettings(string _categoryKey)
        {
            List<iComponentSettings> result = new List<iComponentSettings>();
            foreach (iComponentSettings setting in ExistingSettings)
            {
                if (setting.GetCategory() == _categoryKey)
                {
                    result.Add(setting);
                }
            }
            return result;
        }
        #endregion
        #region Events
        public virtual void OnCreate()
        {
            Debug.Log("Component is beeing created.");
        }

        protected virtual void OnDestroy()
        {
            Debug.Log("Component is beeings destroyed.");
            // Each pass destroys the first entry, and settings owned by this component remove
            // themselves from the list in Destroy, so the list shrinks as the loop runs.
            for (int i = ExistingSettings.Count-1; i >= 0; i--)
            {
                ExistingSettings[0].Destroy();
            }
        }
        #endregion
        public void Init()
        {
            // Every data object goes into Objects; the flagged lists below are added on top of
            // this.
            onSubscribe += t => Objects.Add(t);
            onUnsubscribe += t => Objects.Remove(t);

            // The ComponentUpdate attribute picks which update lists receive data; with no
            // attribute, data only goes into Objects and OnInit still runs.
            object[] attributes = GetType().GetCustomAttributes(typeof(ComponentUpdate), true);
            if (attributes.Length == 0)
            {
                OnInit();
                return;
            }

            ComponentUpdate attrib = (ComponentUpdate)attributes[0];

            // The flags are tested bitwise, so one attribute can request both frame and second
            // updates.
            if ((attrib.events & UpdateEvent.FrameUpdate) > 0)
            {
                onSubscribe += t => { listUpdateFrame.Add(t); };
                onUnsubscribe += t => { listUpdateFrame.Remove(t); };
            }

            if ((attrib.events & UpdateEvent.SecondUpdate) > 0)
            {
                onSubscribe += t => { listUpdateSecond.Add(t); };
                onUnsubscribe += t => { listUpdateSecond.Remove(t); };
            }

            OnInit();
        }

        public void Update()
        {
            // Iterating from the end lets an entry unsubscribe itself during its update without
            // another entry being skipped.
            for (int i = listUpdateFrame.Count - 1; i >= 0; i--)
            {
                listUpdateFrame[i].UpdateFrame();
            }

            timer += Time.deltaTime;
            // The gathered time is passed on and then reset to zero, so any excess is dropped: a
            // timer of 0.6 plus a 0.5 frame gives UpdateSecond(1.1), and the next interval starts
            // from 0.
            if (timer >= 1)
            {
                for (int i = listUpdateSecond.Count - 1; i >= 0; i--)
                {
                    listUpdateSecond[i].UpdateSecond(timer);
                }
                timer = 0;
            }

            OnUpdate();
        }

        public void ForceUpdate()
        {
            // Setting the timer to 1 makes this Update also run the second-update list, with a
            // delta of 1 plus this frame's deltaTime.
            timer = 1;
            Update();
        }

        public void Subscribe(iComponentData _data)
        {
            // The cast throws if _data is not a TData.
            if (onSubscribe != null)
                onSubscribe((TData)_data);
        }

        public void Unsubscribe(iComponentData _data)
        {
            if (onUnsubscribe != null)
                onUnsubscribe((TData)_data);
        }

        private iComponentSettings InitSettings(TSettings _settings, [CanBeNull] DatabaseEntry _data, [NotNull] Database _db, string _name, [NotNull] string _categoryKey)
        {
            // The settings' Init runs before the name is set; the name becomes _name + "_" +
            // NameShort, for example "42_FLT" for entry 42 on a component whose NameShort is FLT.
            _settings.Init(this, _data, _categoryKey);
            _settings.name = _name + "_" + NameShort();
            _settings.hideFlags = HideFlags.HideInHierarchy;

            Debug.Log("Settings with name " + _settings.name + " created.");
            ExistingSettings.Add(_settings);

            EditorTools.SetDirtySafe(this);

            EditorTools.AddObjectToAsset(_settings, _db);

            return _settings;
        }

        private iComponentSettings MakeSettings([CanBeNull] DatabaseEntry _data, [NotNull] Database _db, string _name,
            [NotNull] string _categoryKey)
        {
            TSettings settings = (TSettings)ScriptableObject.CreateInstance(typeof(TSettings));
            InitSettings(settings, _data, _db, _name, _categoryKey);

            // Only entry settings (non-null data) reach this step. It makes sure the category
            // default exists and signals a GUI change on it.
            if (_data != null)
            {
                iComponentSettings def = GetDefaults(_categoryKey);
                UnityEngine.GUI.changed = true;
                def.OnGUIChanged();
            }

            return settings;
        }

        public iComponentSettings MakeSettings([NotNull] DatabaseEntry _data, [NotNull] Database _db, [NotNull] string _categoryKey)
        {
            // The entry id becomes the name prefix, which GetCategory can later parse back into a
            // category.
            return MakeSettings(_data, _db, _data.id.ToString(), _categoryKey);
        }

        public iComponentSettings DuplicateSettings([NotNull] iComponentSettings _settings, [NotNull] DatabaseEntry _entry)
        {
            // Builds new settings for the entry in the entry's own database and category.
            return MakeSettings(_entry, _entry.Owner, _entry.GetCategoryKey());
        }

        public void RemoveSettings(iComponentSettings _settings)
        {
            ExistingSettings.Remove(_settings);
            EditorTools.SetDirtySafe(this);
        }

        public iComponentData MakeData(EntityBase _entity)
        {
            // Init on the data registers it through Subscribe, so the object is already in the
            // component's lists when it is returned.
            TData data = new TData();
            data.Init(_entity, this);
            return data;
        }
    }
}
