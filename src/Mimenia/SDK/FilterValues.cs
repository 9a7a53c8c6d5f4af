/*
 * Values filter plus lookup helpers that read a named value from a database entry's values local
 * data.
 */
using UnityEngine;

namespace Mimenia.SDK
{
    public class FilterValues : Filter<FilterValuesGlobalData, FilterValuesLocalData>
    {
        public override string GetFilterName()
        {
            return "Values";
        }

        public override string GetFilterDescription()
        {
            return "Allows to store values by names";
        }

        /// <summary>
        /// Returns the caller's default when GetLocals finds no local data for the entry.
        /// </summary>
        public static T GetValue<T>(DatabaseEntry _entity, string _key, T _default = default(T))
        {
            FilterValuesLocalData data = GetLocals(_entity);

            if (data == null)
            {
                return _default;
            }

            return data.GetValue(_key, _default);
        }
    }

    public static class _FilterValuesHelper
    {

        /// <summary>
        /// Extension form, so an entry can call GetValue on itself.
        /// </summary>
        public static T GetValue<T>(this DatabaseEntry _entity, string _key, T _default = default(T))
        {
            return FilterValues.GetValue<T>(_entity, _key, _default);
        }
    }
}
