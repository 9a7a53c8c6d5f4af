namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// A component of a database (ComponentBase): default settings per category and the settings of
    /// each entry. The per-entity side (Subscribe, Unsubscribe, MakeData) joins with EntityBase.
    /// </summary>
    public partial interface iComponent
    {
        string NameShort();
        string NameFull();
        void Init();
        void Update();
        iComponentSettings GetDefaults(string _key);
        iComponentSettings MakeSettings(DatabaseEntry _data, Database _db, string _categoryKey);
        iComponentSettings DuplicateSettings(iComponentSettings _settings, DatabaseEntry _entry);
        void RemoveSettings(iComponentSettings _settings);
        void OnCreate();
    }

    /// <summary>
    /// Settings of one component for one entry or one category (ComponentSettingsBase).
    /// </summary>
    public interface iComponentSettings
    {
        iComponent Owner { get; }
        void Init(iComponent _owner, DatabaseEntry _data, string _categoryKey);
        string GetCategory();
        void OnGUIChanged();
        void Destroy();
    }
}
