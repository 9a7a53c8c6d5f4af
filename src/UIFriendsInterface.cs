/*
 * Runs the friends window. On open it subscribes to active-player changes and friend-list loads,
 * wires the close button and builds the view with Init; on close it undoes those subscriptions.
 * Init shows the Facebook login button only when logged out, and makes the add button send an app
 * request or log in first. It fills the list with one icon per friend, and runs again after a
 * login completes or friends load.
 */
using Facebook.Unity;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.SocialPlatforms;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFriendsInterface : WindowBase
{
    #region Inspector Variables

    [SerializeField] private Button closeButton;
    [SerializeField] private Button facebookButton;
    [SerializeField] private Button addButton;
    [SerializeField] private GUIList friendsList;

    #endregion

    #region Private Functions

    private void Init()
    {
        facebookButton.transform.parent.gameObject.SetActive(!SocialManager.facebookLoggedIn);
        // Listeners are cleared before adding because Init runs repeatedly, so otherwise each
        // click would trigger several handlers.
        facebookButton.onClick.RemoveAllListeners();
        facebookButton.onClick.AddListener(() =>
        {
            if (SocialManager.facebookLoggedIn)
            {
                facebookButton.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                SocialManager.FacebookLogin(Init);
            }
        });

        addButton.onClick.RemoveAllListeners();
        addButton.onClick.AddListener(() =>
        {
            if (SocialManager.facebookLoggedIn)
            {
                SocialManager.AppRequest();
            }
            else
            {
                SocialManager.FacebookLogin(Init);
            }
        });

        List<SocialManager.SocialData> _friends = SocialManager.friends;
        int _index = 0;
        foreach (SocialManager.SocialData friend in _friends)
        {
            // Elements are requested by consecutive index, and each returned element is cast to
            // FriendsIcon, so the list's elements must be that type.
            FriendsIcon _icon = (FriendsIcon)friendsList.getElement(_index++, true);
            _icon.Init(friend);
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Shows friends window
    /// </summary>
    public static void Show()
    {
        GUIManager.Instance.GetWindow<UIFriendsInterface>().Open();
    }

    #endregion

    #region Private Functions

    #region UI Component Functions

    public override void OnOpen()
    {
        Player.OnActiveChanged += PlayerOnOnActiveChanged;

        // OnClose removes all close listeners, so adding one on each open does not stack.
        closeButton.onClick.AddListener(() => { Close(); });

        Init();

        SocialManager.OnFriendsLoaded += OnLoaded;
    }

    private void OnLoaded(List<SocialManager.SocialData> _socialDatas)
    {
        Init();
    }

    private void PlayerOnOnActiveChanged(Player player)
    {
        Close();
    }


    public override void OnClose()
    {
        Player.OnActiveChanged -= PlayerOnOnActiveChanged;

        closeButton.onClick.RemoveAllListeners();

        SocialManager.OnFriendsLoaded -= OnLoaded;
    }

    #endregion

    #endregion
}
