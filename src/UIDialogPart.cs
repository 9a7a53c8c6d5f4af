using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Use this class to inherit and get it Init(data) function called after Dialog data is set
/// </summary>
public abstract class UIDialogPart : MonoBehaviour
{
    /// <summary>
    /// This function is called after UIDialog get set with data and let you use it
    /// </summary>
    /// <param name="_data"></param>
    public abstract void Init(UIDialog _owner, UIDialog.Data _data, ref Action _onClosed);

    /// <summary>
    /// The method is public and virtual so derived parts can react to being disabled, and the base
    /// does nothing.
    /// </summary>
    public virtual void OnDisable()
    { }
}
