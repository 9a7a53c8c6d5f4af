using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// All buildings and other map entities, with the behaviour and the components of each category.
/// </summary>
public class EntityDatabase : Database
{
    public static EntityDatabase instance => DataManager.entities;

    /// <summary>
    /// Behaviour (EntityBase subtype) of entities whose category names none.
    /// </summary>
    public TypeSerialized DefaultBehaviour;

    public List<CategorySettings> categorySettings = new List<CategorySettings>();

    [Serializable]
    public struct CategorySettings
    {
        public EntityCategory category;
        public TypeSerialized CustomBehaviour;
        /// <summary>
        /// Components (iComponent types) that entities of the category carry.
        /// </summary>
        public List<TypeSerialized> components;
    }

    public new EntityData this[int id] => base[id] as EntityData;

    public EntityData this[string name] => entries.Find(e => e.name == name) as EntityData;

    public List<DatabaseEntry> GetByCategory(EntityCategory _category)
    {
        return GetByCategory((byte)_category);
    }

    /// <summary>
    /// The first entity whose job queue has a recipe for the item, or null.
    /// </summary>
    public EntityData GetProducer(int _itemId)
    {
        foreach (EntityData e in entries)
        {
            var jobs = e.GetSettings<ComponentJobQueueSettings>();
            if (jobs != null && jobs.GotRecipe(_itemId)) return e;
        }
        return null;
    }

    public override string GetCategory(byte _index)
    {
        return ((EntityCategory)_index).ToString();
    }

    /// <summary>
    /// What opens at a level: entities whose first pack has that level, and those whose count limit grows there.
    /// </summary>
    public static NewsReport GetNews(int _level)
    {
        var news = new NewsReport();
        foreach (EntityData e in instance.entries)
        {
            EntityBuildData now = e.GetPackLast(_level, 0);
            if (now == null) continue;
            if (e.GetMinLevel() == _level)
            {
                news.NewEntities.Add(e);
                continue;
            }
            EntityBuildData before = e.GetPackLast(_level - 1, 0);
            if (before != null && now.maxSelfCount != before.maxSelfCount)
                news.IncreasedCapacity.Add(new NewsReport.EntityCapacity(e));
        }
        return news;
    }

    public class NewsReport
    {
        public List<EntityData> NewEntities = new List<EntityData>();
        public List<EntityCapacity> IncreasedCapacity = new List<EntityCapacity>();

        public class EntityCapacity
        {
            public EntityData Entity;
            public EntityCapacity(EntityData _entity)
            {
                Entity = _entity;
            }
        }
    }
}
