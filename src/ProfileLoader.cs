using UnityEngine;
using Mimenia.SDK;
using System.Collections;
using Mimenia.SDK.SocialPlatforms;

public class ProfileLoader : MonoBehaviour {
    public StringLocale DialogTitle = "Cloud Save";

    [Header("Server check")] 
    [Tooltip("Сообщение, показываемое когда на сервере найден более новый профиль. {0} - уровень игрока в профиле, {1} - Дата загрузки профиля")]
    public StringLocale LoadMessage = "There is a newer savegame in the Cloud.\n" +
                                      "<color=#FFC923FF>Level {0}, {1}</color>\n" +
                                      "Do you wish to preview it? Loading may take some time.";
    public StringLocale LoadConfirm = "Preview";
    public StringLocale LoadRefuse = "Cancel";

    public StringLocale LoadFailedMessage = "Failed to load profile. Try again later by reconnecting to Facebook.";
    public StringLocale LoadFailedOK = "OK.";

    [Header("Pereview Mode")] 
    public StringLocale PreviewModeMessage = "Profile loaded in <color=#FFC923FF>Preview Mode</color>. Do you want to replace your current savegame with this profile?";
    public StringLocale PreviewModeReplace = "Replace";
    public StringLocale PreviewModeAskLater = "Wait";
    public StringLocale PreviewModeCancel = "Cancel";

    private int levelOnServer;

    private void Awake() {
        // Runs on every successful login until this loader is destroyed.
        SocialManager.OnLogin += ReturnProfileInfo;
    }

    private void OnDestroy() {
        SocialManager.OnLogin -= ReturnProfileInfo;
        // A preview still running ends with its loader, so saves are not blocked for good.
        Unsubscribe();
    }
    
    private void ReturnProfileInfo(bool _success)
    {
        if (!_success)
            return;
        StartCoroutine(checkWhenLoaded());
    }

    /// <summary>
    /// The cloud profile is compared with the local one once that is loaded (a sign-in can come before).
    /// </summary>
    private IEnumerator checkWhenLoaded() {
        while (!Player.Current.Loaded)
            yield return null;
        Player.Current.CheckUploadedProfile(CheckProfileTime);
    }

    private void CheckProfileTime(Player.CloudInfo _info) {
        if (_info == null)
            return;

        // A newer save time or a higher level on the server is enough to offer the cloud profile,
        // as is a new local profile. The server's times are whole seconds and its clock's shift is measured over the
        // request, so a save time within seconds of the local one is this profile's own.
        if (Player.Current.IsNewProfile || _info.SaveTime > Player.Current.LastSave.AddSeconds(5) || _info.Level > Player.Current.level) {
            // if server's Profile is newer, load it

            levelOnServer = _info.Level;

            UIDialog.ShowQueued(DialogTitle,
                string.Format(LoadMessage, _info.Level, _info.SaveTime.ToString("g")),
                new UIDialog.ButtonBlue(LoadConfirm, DoLoad), new UIDialog.ButtonRed(LoadRefuse, null));
        }
    }

    /// <summary>
    /// Loads a profile, sets callbacks and shows a dialog
    /// </summary>
    private void DoLoad() {
        Player.Current.StartCoroutine(loadingRoutine());
    }

    private IEnumerator loadingRoutine() {
        // The current profile is saved before the swap so Cancel can restore it with Load(null).
        Player.Current.Save(false, false);
        // Subscribe before loading so saves are blocked while the preview is active.
        Subscribe();

        yield return Player.Current.Load(Player.Current.UserId, false);

        if (!Player.Current.Loaded) {
            Unsubscribe();
            // A failed load restores the local profile, and the error appears 3 seconds later.
            Player.Current.Load((string)null);
            Player.Current.CallTimeout(() =>   
                UIDialog.ShowQueued(DialogTitle, LoadFailedMessage,
                    new UIDialog.ButtonDefault(LoadFailedOK, null)), 3);
            yield break;
        }

        // Gives the loaded profile time to settle before asking to replace.
        yield return new WaitForSeconds(5f);

        ShowReplaceDialog();
    }

    private void ShowReplaceDialog() {
        UIDialog.Show(DialogTitle,
            PreviewModeMessage,
            new UIDialog.ButtonBlue(PreviewModeReplace, DoReplace),
            new UIDialog.ButtonDefault(PreviewModeAskLater, RemindLater, true),
            new UIDialog.ButtonRed(PreviewModeCancel, DoRevert)
        );
    }


    private void DoRevert() {
        Unsubscribe();
        Player.Current.Load((string)null);
    }

    private void RemindLater() {
        // Asks again every 15 seconds until Replace or Cancel is chosen.
        Player.Current.CallTimeout(ShowReplaceDialog, 15);
    }

    private void DoReplace() {
        // Unsubscribe must come first, otherwise DisabeSaves would block this save.
        Unsubscribe();
        Player.Current.Save(false, false);
    }

    private void Subscribe() {
        Player.CanSave += DisabeSaves;
        Player.OnLoaded += OnLoaded;
    }

    private void Unsubscribe() {
        Player.CanSave -= DisabeSaves;
        Player.OnLoaded -= OnLoaded;
    }

    private void OnLoaded(Player _player, bool _firstLoad) {
        // A load of any other player ends the preview session.
        if (!_player.IsCurrent()) {
            Unsubscribe();
            return;
        }

        // Only a level-1 load is raised to the server level recorded when the dialog was offered.
        if (_player.level < levelOnServer && _player.level == 1)
            _player.level = levelOnServer;
    }

    private static void DisabeSaves(ref bool _canSave) {
        _canSave = false;
    }
}
