using System.Reflection;
using UnityEngine;

public class FilterSerializedLocalData<TClass> : FilterLocalData where TClass : Object
{
    [SerializeField]
    public TClass Target;
    [SerializeField]
    private object value;
    // The target and field name that the cached value was read from.
    private TClass valueTarget;
    private string valueFieldName;

    public object Value
    {
        get
        {
            // Cached after the first successful read, until the target or the global field name
            // changes; a null field value is looked up again on every access.
            if (value == null || (object)valueTarget != Target || (Globals != null && valueFieldName != ((FilterSerializedGlobalData)Globals).FieldName))
            {
                if (Globals == null)
                {
                    return null;
                }

                string fieldName = ((FilterSerializedGlobalData)Globals).FieldName;

                // Throws if Target is null; searches public, private and static fields.
                value = Target.GetFieldValue<object>(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                valueTarget = Target;
                valueFieldName = fieldName;
            }

            return value;
        }
    }
}
