/*
 * Pairs a serializable string with its Animator.StringToHash value, recomputing the hash whenever
 * Value is set so the two stay in step; implicit conversions let it stand in for a string or an
 * int hash.
 */
using System;
using Candlelight;
using UnityEngine;

[Serializable]
public class StringHashed
{
    [SerializeField, PropertyBackingField("Value")]
    private string value;
    
    [SerializeField]
    private int hash;
    
    public StringHashed()
    {
        
    }
    
    public StringHashed(string _value)
    {
        Value = _value;
    }
    
    public string Value
    {
        get { return value; }
        set
        {
            this.value = value;
            hash = Animator.StringToHash(value);
        }
    }
    
    public int Hash { get { return hash; } }
    
    /// <summary>
    /// Compares against the hash of an empty string, so an empty Value counts as undefined.
    /// </summary>
    public bool IsDefined { get { return hash != emptyHash; } }
    
    /// <summary>
    /// Both conversions to string and int dereference the argument, so a null instance throws here.
    /// </summary>
    public static implicit operator string(StringHashed _value)
    {
        return _value.Value;
    }
    
    public static implicit operator int(StringHashed _value)
    {
        return _value.Hash;
    }
    
    public static implicit operator StringHashed(string _value)
    {
        return new StringHashed(_value);
    }
    
    private static readonly int emptyHash = Animator.StringToHash(string.Empty);
}
