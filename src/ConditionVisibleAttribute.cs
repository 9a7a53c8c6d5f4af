using UnityEngine;

/// <summary>
/// Shows the field only while the named field has one of the values (compared by their text).
/// </summary>
public class ConditionVisibleAttribute : PropertyAttribute
{
    public string Field;
    public object[] Values;

    public ConditionVisibleAttribute(string _field, params object[] _values)
    {
        Field = _field;
        Values = _values;
    }
}
