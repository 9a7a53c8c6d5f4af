/*
 * Shows one quest order as a button with its quest icon and "new", "update" and "done" indicators.
 * Init must run first: it stores the order, subscribes to the quest manager's static progress
 * event and picks the starting indicators. Progress on the order's active action then switches
 * between update and done. Clicking clears the new and update state, drops the quest from the
 * active-quest panel's new list and opens the quest interface.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiActiveQuestButton : GUIItem
{
    [SerializeField] private Image image;
    [SerializeField] private Button button;
    [SerializeField] private ResourceIndicator indicatorDone;
    [SerializeField] private ResourceIndicator indicatorUpdate;
    [SerializeField] private Animator indicatorNew;
    private QuestActionsOrder _questActionsOrder;
    public bool currentIsNew;
    /// <summary>
    /// Seconds between replays of the new animation; with 8 it restarts at 8, 16, 24 seconds.
    /// </summary>
    public float animDelay = 8f;

    public void Init(QuestActionsOrder _questActionsOrder, bool isNew)
    {
        // Removing first keeps a single subscription when the button is initialised again.
        CBQuestManager.OnQuestUpdateProgress -= CBQuestManager_OnQuestUpdateProgress;
        CBQuestManager.OnQuestUpdateProgress += CBQuestManager_OnQuestUpdateProgress;
        image.sprite = _questActionsOrder.OwnerQuest.icon;
        this._questActionsOrder = _questActionsOrder;
        HideAllIndicators();

        // The flag is set here and cleared only by a click, so re-initialising with isNew false
        // still shows new.
        if (isNew)
        {
            currentIsNew = true;
        }

        if (currentIsNew)
        {
            ShowNew();
        }

        // Runs after ShowNew, so a new quest that is already finished shows both indicators.
        if (IsComplete())
        {
            ShowDone();
        }

        // Clearing first stops repeated Init calls from stacking click handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            HideIndicators();
            QuestsInterface.Show(_questActionsOrder, true);
        });
    }

    private void OnDestroy()
    {
        // The event is static, so without this a destroyed button would still be called on
        // progress.
        CBQuestManager.OnQuestUpdateProgress -= CBQuestManager_OnQuestUpdateProgress;
    }

    private void HideAllIndicators()
    {
        indicatorDone.gameObject.SetActive(false);
        indicatorUpdate.gameObject.SetActive(false);
    }

    private void HideIndicators()
    {
        currentIsNew = false;

        indicatorUpdate.gameObject.SetActive(false);
        indicatorNew.gameObject.SetActive(false);
        StopAllCoroutines();

        UIActiveQuest.instance.RemoveFromNew(_questActionsOrder.OwnerQuest);
    }

    private void ShowDone()
    {
        indicatorUpdate.gameObject.SetActive(false);
        indicatorDone.gameObject.SetActive(true);
        indicatorDone.FinalPulse(0.5f);
    }

    private void ShowUpdate()
    {
        indicatorUpdate.gameObject.SetActive(true);
        indicatorDone.gameObject.SetActive(false);
        indicatorUpdate.FinalPulse(0.5f);
    }

    private void ShowNew()
    {
        indicatorNew.gameObject.SetActive(true);
        StartAnim();
    }

    /// <summary>
    /// An order with no acts, or acts without objectives, counts as complete.
    /// </summary>
    private bool IsComplete()
    {
        var acts = _questActionsOrder.Acts;

        foreach (var act in acts)
        {
            var objectives = act.GetObjectives();

            foreach (var objective in objectives)
            {
                if (!objective.IsComplete)
                {
                    return false;
                }
            }
        }

        return true;
    }

    private void CBQuestManager_OnQuestUpdateProgress(QuestActions arg1, QuestLogic arg2)
    {
        // Events for any other action are ignored.
        if (_questActionsOrder.Active == arg1)
        {
            if (IsComplete())
            {
                ShowDone();
            }
            else
            {
                ShowUpdate();
            }
        }
    }

    protected void StartAnim()
    {
        if (indicatorNew == null)
        {
            return;
        }

        indicatorNew.CrossFade("Start", 0.0f);

        // Coroutines cannot start on an inactive object, so only the single restart above happens
        // then.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(UpdateAnimation());
    }

    IEnumerator UpdateAnimation()
    {
        while (true)
        {
            yield return new WaitForSeconds(animDelay);
            indicatorNew.CrossFade("Start", 0.0f);
        }
    }
}
