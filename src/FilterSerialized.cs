/// <summary>
/// Filter keyed to a field name in global data, with local data targeting a TClass object.
/// </summary>
public abstract class FilterSerialized<TClass, TLocal> : Filter<FilterSerializedGlobalData, TLocal>
    where TClass : UnityEngine.Object
    where TLocal : FilterSerializedLocalData<TClass>
{
}
