using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Which database components the entities of a category carry (EntityDatabase.categorySettings).
    /// </summary>
    public static class EntityConnections
    {
        public static List<ScriptableObject> CategoryComponentList(EntityCategory _category)
        {
            var result = new List<ScriptableObject>();
            EntityDatabase db = EntityDatabase.instance;
            var set = db.categorySettings.Find(_c => _c.category == _category);
            if (set.components == null) return result;
            foreach (TypeSerialized type in set.components)
                if (type.Type != null) // a component that the data names ahead of the build
                    result.Add((ScriptableObject)db.Components.RequestComponent(type));
            return result;
        }
    }
}
