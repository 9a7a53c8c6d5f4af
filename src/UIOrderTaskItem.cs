/*
 * Shows one required item of an order as an icon with "have/need" text. When the need is met, the
 * text turns the good colour and a check mark pops in with a staggered delay.
 */
using UnityEngine;

public class UIOrderTaskItem : ClickableItemPrefab
{
    [SerializeField]
    private TweenScale checkMarkScaleTweener;

    private void Awake()
    {
        checkMarkScaleTweener.duration = 0.4f;
        checkMarkScaleTweener.method = UITweener.Method.Linear;
    }

    public void Set(int index, int id, int availableAmount, int requiredAmount, Sprite icon)
    {
        // Holding more than needed also counts as complete, so 5 of 3 shows "5/3".
        bool complete = availableAmount >= requiredAmount;
        myId = id;
        image.sprite = icon;
        countText.text = string.Format("{0}/{1}", availableAmount, requiredAmount);
        countText.color = complete ? ItemPrefab.GoodColor : ItemPrefab.BadColor;
        checkMarkScaleTweener.gameObject.SetActive(complete);
       
        if (complete)
        {
            // The delay staggers the marks: index 0 waits 0.15 s and index 2 waits 0.35 s.
            checkMarkScaleTweener.delay = 0.15f + index * 0.1f;
            checkMarkScaleTweener.ResetToBeginning();
            checkMarkScaleTweener.PlayForward();
        }
        showHint = true;
    }
}
