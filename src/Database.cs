    /*
     * Base for ScriptableObject databases of DatabaseEntry records, with subclasses naming
     * categories by index. Each construction registers the instance in a static map keyed by its
     * runtime type, and GetFirstInstance reads that map. Lookup by id tries sortedEntries as a
     * plain array position, then searches entries. The highest id is cached in a serialized field,
     * and the component manager is created on first access.
     */
    using System.Collections.Generic;
    using UnityEngine;

    [ExecuteInEditMode]

    public abstract class Database : ScriptableObject
    {
        public abstract string GetCategory (byte _index);

        [SerializeField]
        protected DatabaseEntry[] sortedEntries = new DatabaseEntry[0];

        public List<DatabaseEntry> entries = new List<DatabaseEntry>();

        [SerializeField]
        protected int _maxID = -1;

        [SerializeField]
        private DBComponentManager _components;

        public static T GetFirstInstance<T> () where T : Database
        {
            return (T)instances.GetOrDefault(typeof(T));
        }

        public Database ()
        {
            // The key is the runtime subclass type, not Database.
            instances.Replace(GetType(), this);
        }

        private static Dictionary<System.Type, Database> instances = new Dictionary<System.Type, Database>();

        public DBComponentManager Components {
            get{
                if (_components == null) {
                    _components = DBComponentManager.Create(this);
                    // Marks the asset dirty so that the new manager is saved with it.
                    EditorTools.SetDirtySafe(this);
                }
                return _components;
            }
        }

        public DatabaseEntry this [int id] {
            get {
                // Treats id as a position in sortedEntries. Ids outside that range fall back to a
                // linear search of entries, which yields null when nothing matches.
                if (sortedEntries.IsInRange(id))
                    return sortedEntries[id];

                return entries.Find(t => t.id == id);
            }
        }

        public DatabaseEntry First ()
        {
            return entries.Count > 0 ? entries [0] : null;
        }

        public int count {
            get{
                return entries.Count;
            }
        }

        public int maxID {
            get {
                // A negative value, the serialized default -1, means the maximum is not yet
                // computed.
                if (_maxID >= 0)
                    return _maxID;

                _maxID = FindMaxID();
                return _maxID;
            }
        }

        protected int FindMaxID ()
        {
            // Starting at 0 means an empty list, or one with only negative ids, yields 0.
            int max = 0;
            foreach (var entry in entries) {
                if (entry.id > max) {
                    max = entry.id;
                }
            }

            return max;
        }

        public override int GetHashCode ()
        {
            int hash = base.GetHashCode();
            // Adds maxID times count to the base hash: maxID 12 with count 5 adds 60. Overflow
            // wraps in the default unchecked context.
            hash += maxID * count;
            return hash;
        }

        public List<DatabaseEntry> GetByCategory (byte _categoryIndex)
        {
            string cat = GetCategory(_categoryIndex);
            return entries.FindAll(e => e.GetCategoryKey() == cat);
        }
    }
