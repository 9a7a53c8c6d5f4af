/*
 * Confirmation window for moving a placed entity into storage. Show fetches the window and Init
 * opens it, sets the icon and binds OK to that entity. OnOpen binds No to reset the object with
 * true and close. OnClose strips every listener from both buttons, so a later Init or open does
 * not stack old handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Road;
using Mimenia.SDK;
using Mimenia.SDK.Fences;
using Mimenia.SDK.Plugins;

public class UIMoveBuildingsInStorage : WindowBase
{
    [SerializeField]
    protected Button okButton;
    [SerializeField]
    protected Button noButton;
    [SerializeField]
    protected Image houseIcon;

    public static void Show(EntityBase entity)
    {
        GUIManager.Instance.GetWindow<UIMoveBuildingsInStorage>().Init(entity);
    }

    public virtual void Init(EntityBase entity)
    {
        Open();

        houseIcon.sprite = entity.EntityData.icon;
        // The lambda captures this entity; OnClose must clear it before the window is reused.
        okButton.onClick.AddListener(() => OkButtonClick(entity));
    }

    public virtual void OkButtonClick(EntityBase entity)
    {
        Close();

        StartCoroutine(HUD.instance.ResetObject(false));

        Player.Current.Entities.AddEntityInStorage(entity);
    }

    public override void OnClose()
    {
        noButton.onClick.RemoveAllListeners();
        okButton.onClick.RemoveAllListeners();

        base.OnClose();
    }

    public override void OnOpen()
    {
        noButton.onClick.AddListener(() =>
        {
            StartCoroutine(HUD.instance.ResetObject(true));
            Close();
        });

        base.OnOpen();
    }
}
