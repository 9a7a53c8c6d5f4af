/*
 * Shows one quest entry, filling its label and description from the same localized key built from
 * FBType, and shows either a clickable button or a done flag by comparing FBType with
 * UISuperFriendly.QuestStage.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISuperFriendlyButton : MonoBehaviour
{
    public Text buttonText;

    public Image doneFlag;

    public Button button;

    public int FBType;

    [SerializeField]
    private Text descriptionText;

    public void Init(System.Action<int> onClick)
    {
        buttonText.text = Language.Get("fb_quest_" + this.FBType, new string[0]);
        descriptionText.text = Language.Get("fb_quest_" + this.FBType, new string[0]);
        // Clearing listeners first keeps repeated Init calls from stacking callbacks.
        button.onClick.RemoveAllListeners();
        // With QuestStage 2, FBType 3 stays clickable, while FBType 2 or lower shows as done.
        if (UISuperFriendly.QuestStage < this.FBType)
        {
            this.doneFlag.gameObject.SetActive(false);
            this.button.onClick.AddListener(delegate
            {
                onClick(this.FBType);
            });
            this.button.gameObject.SetActive(true);
            descriptionText.enabled = false;
        }
        else
        {
            this.button.gameObject.SetActive(false);
            this.doneFlag.gameObject.SetActive(true);
            descriptionText.enabled = true;
        }
    }
}
