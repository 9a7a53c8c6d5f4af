/*
 * Filter pairing database global data with database local data, adding only a display name and
 * description.
 */
namespace Mimenia.SDK
{
    public class FilterDatabase : Filter<FilterDatabaseGlobalData, FilterDatabaseLocalData>
    {
        public override string GetFilterName()
        {
            return "Database Entry";
        }

        public override string GetFilterDescription()
        {
            return "Filters by certain entry of database";
        }
    }
}
