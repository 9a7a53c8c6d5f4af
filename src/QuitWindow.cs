/*
 * Shows a quit prompt when quitting is offered, or otherwise just the window and its banner. Show
 * saves the current player, loads a banner, and opens the window only if the window's myFile is
 * set. If myFile is null, it quits at once when quitting was offered and otherwise does nothing.
 * The buttons are wired in Awake, and the more-apps button is shown on open only when offers are
 * cached.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuitWindow : Mimenia.SDK.BannerRouter.BannerRouterWindow
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button MoreAppsButton;
    public GameObject QuitTitle;
    public Button QuitButton;
    static UnityAction adj;

    public static void Show(bool pShowQuitButton)
    {
        // The save comes before the banner load because the app may quit immediately below without
        // the window ever opening.
        if (pShowQuitButton && Player.Active.IsCurrent()) Player.Current.Save(true, false);

        var window = GUIManager.Instance.GetWindow<QuitWindow>();
        window.QuitButton.gameObject.SetActive(pShowQuitButton);
        window.QuitTitle.gameObject.SetActive(pShowQuitButton);
        
        window.LoadBanner(string.Empty);

        if (window.myFile == null)
        {
            if (pShowQuitButton) NativeTools.QuitApplication();
            return;
        }

        window.Open();
    }

    protected override void Awake()        
    {
        base.Awake();

        closeButton.onClick.AddListener(() => Close());
        QuitButton.onClick.AddListener(NativeTools.QuitApplication);
        MoreAppsButton.onClick.AddListener(MoreAppsButtonClick);
    }

    public override void OnOpen()
    {
        base.OnOpen();

        WindowBackground.Show(false, this);
        // The button stays hidden unless offers are already cached, so a click always has offers
        // to show.
        MoreAppsButton.gameObject.SetActive(TapjoyMimenia.OffersCached);
    }

    private void MoreAppsButtonClick()
    {
        TapjoyMimenia.ShowOffers();
        // The window closes right after the offers are shown.
        Close();
    }
}
