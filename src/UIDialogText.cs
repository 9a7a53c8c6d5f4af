/*
 * Shows a Label's text in a UI Text; Init casts its data to Label.
 */
using UnityEngine.UI;
using System;
using UnityEngine;

public class UIDialogText : UIDialogPart
{
    public Text Text;

    public override void Init(UIDialog _owmer, UIDialog.Data _data, ref Action _onClosed)
    {
        var info = (UIDialog.Label)_data;
        Text.text = info.Text;
    }
}
