/*
 * Base data objects a filter owns; Destroy hands the object back to Owner, so Init must have set
 * Owner first.
 */
using UnityEngine;


public class FilterData : ScriptableObject
{
    public FilterBase Owner;
    public bool IsNew = true;

    public virtual void Init(FilterBase _owner)
    {
        Owner = _owner;
    }

    public virtual void Destroy()
    {
        Owner.Destroy(this);
    }
}

public class FilterGlobalData : FilterData
{
}


public class FilterLocalData : FilterData
{
    public FilterGlobalData Globals;
}
