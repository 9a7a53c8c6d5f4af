using UnityEngine;

/// <summary>
/// Shows the field only while the named field has one of the values (compared by their text).
/// </summary>
public class ConditionVisibleAttribute : PropertyAttribute
{
    public ConditionVisibleAttribute(string _field, params object[] _values)
    {
    }
}
