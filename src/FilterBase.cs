/*
 * Abstract ScriptableObject base that each filter extends with a name, description and Destroy
 * step.
 */
using Mimenia.SDK.Entities;
using JetBrains.Annotations;
using UnityEngine;

public abstract class FilterBase : ScriptableObject
{
    public abstract string GetFilterName();

    public abstract string GetFilterDescription();

    public abstract void Destroy(ScriptableObject _object);
}
