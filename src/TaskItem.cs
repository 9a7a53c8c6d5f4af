/*
 * Drives one cell of a job queue panel, which shows one of three states: an empty text, a job icon
 * inside a frame, or a locked state with a price button that asks the parent TaskPanel to buy a
 * slot. OpenSlot sets the locked or open state, the Empty setter switches between the text and the
 * frame, and the two Init methods fill the icon. The icon grows or shrinks through one scale
 * tween, and isMaximized keeps that tween's direction in step with calls.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK;

public class TaskItem : MonoBehaviour
{
    [SerializeField]
    Text emptyText;
    [SerializeField]
    Text buttonText;
    [SerializeField]
    Image image;
    [SerializeField]
    Button speedUpButton;
    [SerializeField]
    TweenScale iconScaleTweener;

    bool isMaximized;
    public bool open = true;
    bool empty = true; // who does not have a task
    public EntityJob CurrentJob { get; private set; }

    public void OpenSlot(bool active, int price = 0)
    {
        // A locked slot stays visible only when it has a price to buy; a locked slot with price 0
        // is hidden.
        gameObject.SetActive(active || price > 0);
        open = active;
        // SpeedUpButton
        if (speedUpButton != null)
        {
            // OpenSlot runs on every panel Init, so old handlers are dropped first to keep one
            // click from buying twice.
            speedUpButton.onClick.RemoveAllListeners();
            speedUpButton.onClick.AddListener(() => GetComponentInParent<TaskPanel>().BuySlot());
            speedUpButton.transform.parent.gameObject.SetActive(!active && price > 0);
            buttonText.text = price.ToString();
        }
        // EmptyText
        emptyText.gameObject.SetActive(active);
        // The job frame shows once a job fills the slot.
        image.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Setting either value clears CurrentJob, so a job has to be assigned after this setter runs,
    /// never before.
    /// </summary>
    public bool Empty
    {
        get { return empty; }
        set
        {
            CurrentJob = null;
            empty = value;
            emptyText.gameObject.SetActive(value);
            image.transform.parent.gameObject.SetActive(!value);
        }
    }

    public void InitCurrentJob(EntityJob currentJob)
    {
        // This must come before the next line, because the setter nulls CurrentJob.
        Empty = false;
        CurrentJob = currentJob;
        image.sprite = ItemDatabase.instance[currentJob.ID].icon;
        MinIcon();
    }

    /// <summary>
    /// Queued cells get only an icon, and CurrentJob stays null here.
    /// </summary>
    public void InitNextJobs(int id)
    {
        Empty = false;
        image.sprite = ItemDatabase.instance[id].icon;
        MinIcon();
    }

    void OnEnable()
    {
        ScaleTweenerSettings();
    }

    public void Scale(bool scale)
    {
        if (scale)
        {
            MaximazeIcon();
        }
        else
        {
            MinIcon();
        }
    }

    /// <summary>
    /// The isMaximized flag stops replaying the tween when the state is already reached.
    /// </summary>
    protected void MaximazeIcon()
    {
        if (isMaximized) return;
        isMaximized = true;
        iconScaleTweener.PlayForward();
    }

    protected void MinIcon()
    {
        if (!isMaximized) return;
        isMaximized = false;
        iconScaleTweener.PlayReverse();
    }

    void ScaleTweenerSettings()
    {
        // The flag and the tween are reset together: scale runs from 1 to 1.2 in 0.15 s, and
        // PlayReverse leaves the icon at scale 1.
        isMaximized = false;
        iconScaleTweener.method = UITweener.Method.EaseInOut;
        iconScaleTweener.duration = 0.15f;
        iconScaleTweener.from = Vector3.one;
        iconScaleTweener.to = Vector3.one * 1.2f;
        iconScaleTweener.ResetToBeginning();
        iconScaleTweener.PlayReverse();
    }
}
