/// <summary>
/// Global data naming the field that serialized filters read, empty by default.
/// </summary>
public class FilterSerializedGlobalData : FilterGlobalData
{
    public string FieldName = string.Empty;
}
