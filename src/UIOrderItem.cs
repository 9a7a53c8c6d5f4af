/*
 * Draws one quest order entry in a list. Set switches between the active and inactive looks and,
 * when active, fills the name, the rewards and the ready check mark. It also stores the click
 * callback. Awake wires the button once, so later Set calls only swap the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;

public class UIOrderItem : GUIItem
{
    [SerializeField]
    GameObject activeFold;
    [SerializeField]
    GameObject inactiveFold;
    [SerializeField]
    Text name;
    [SerializeField]
    Button button;
    [SerializeField]
    Text[] rewardLabels;
    [SerializeField]
    Image[] rewardIcons;
    [SerializeField]
    GameObject checkMark;

    public delegate void EventHandler();
    private Action<int> onClick; 

    void Awake()
    {
        // The lambda reads onClick when the button is clicked, so a null callback makes the click
        // do nothing.
        button.onClick.AddListener(() => onClick?.Invoke(index));
    }

    public void Set(bool active, string name = "Quest", QuestReward[] rewards = null, Action<int> onClick = null, bool ready = false)
    {
        activeFold.SetActive(active);
        inactiveFold.SetActive(!active);
        // An inactive entry keeps its previous name and rewards, which stay hidden.
        if(active)
        {
            this.name.text = name;
            GUIManager.SetupRewardList(rewardLabels, rewardIcons, rewards);
            checkMark.SetActive(ready);
        }
       
        this.onClick = onClick;
    }

    public void SetAnimation(bool active)
    {
        Animator anim = GetComponentInChildren<Animator>();
        // Items without an Animator ignore the call.
        if (anim == null) return;
        if (active)
        {
            anim.SetTrigger("Active");
        }
        else
        {
            anim.SetTrigger("Normal");
        }
    }
}
