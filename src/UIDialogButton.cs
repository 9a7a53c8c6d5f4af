/*
 * Configures one dialog button from its Data. It routes the press handler through the owning
 * dialog's ExecuteAndClose, shows the label when a Text component is set, and shows an item icon
 * and count only when an item is attached. With CallOnClose set, the press handler is also
 * appended to the close callback passed in by reference, so it runs when that callback is invoked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogButton : UIDialogPart
{
    public Button Button;
    public Text Text;
    public GameObject ItemPanel;
    public Image ItemIcon;
    public Text ItemCount;

    public override void Init(UIDialog _owmer, UIDialog.Data _data, ref Action _onClosed)
    {
        var info = (Data)_data;
        if (info.CallOnClose && info.OnPressed != null)
        {
            _onClosed += () => { info.OnPressed(); };
        }

        // Clearing listeners first stops a reused button from also firing handlers left by an
        // earlier Init.
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(_owmer.ExecuteAndClose(info.OnPressed));
        if (Text != null)
            Text.text = info.Text;
        ItemPanel.SetActive(info.Item != null);
        if (info.Item != null)
        {
            ItemIcon.sprite = info.Item.Data.icon;
            ItemCount.text = info.Item.Count.ToString();
        }
    }

    public abstract class Data : UIDialog.Data
    {
        public string Text;
        public Action OnPressed;
        public bool CallOnClose;
        public Mimenia.SDK.Items.Item Item;

        public Data(string _text, Action _onPressed = null, bool _callOnClose = false, Mimenia.SDK.Items.Item _itemDisplay = null)
        {
            Text = _text;
            OnPressed = _onPressed;
            CallOnClose = _callOnClose;
            Item = _itemDisplay;
        }
    }
}
