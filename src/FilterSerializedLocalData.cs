using System.Reflection;
using UnityEngine;

public class FilterSerializedLocalData<TClass> : FilterLocalData where TClass : Object
{
    [SerializeField]
    public TClass Target;
    [SerializeField]
    private object value;

    public object Value
    {
        get
        {
            // Cached after the first successful read; a null field value is looked up again on
            // every access.
            if (value == null)
            {
                if (Globals == null)
                {
                    return null;
                }

                string fieldName = ((FilterSerializedGlobalData)Globals).FieldName;

                // Throws if Target is null; searches public, private and static fields.
                value = Target.GetFieldValue<object>(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            }

            return value;
        }
    }
}
