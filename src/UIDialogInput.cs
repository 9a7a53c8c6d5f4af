/*
 * Dialog part that exposes an input field's current text. Each Init clears the field, and
 * disabling the part removes its value-changed listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogInput : UIDialogPart
{
    [SerializeField]
    private InputField inputField;

    [SerializeField]
    private Text backgroundText;

    public string InputData
    {
        get
        {
            return inputField.text;
        }
    }
	
    public override void Init(UIDialog _owner, UIDialog.Data _data, ref System.Action _onClosed)
    {
        // The dialog data is ignored here.
        inputField.text = string.Empty;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        inputField.onValueChanged.RemoveAllListeners();
    }
}
