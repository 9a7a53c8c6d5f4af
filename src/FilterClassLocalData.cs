/// <summary>
/// Local data holding the class type picked for a by-type filter.
/// </summary>
public class FilterClassLocalData : FilterLocalData
{
    public TypeSerialized Type;
}
