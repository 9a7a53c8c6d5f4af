/*
 * Drives a wharf's animation and reward bubble from the player's ship-repair quest state. Awake
 * stores the static Instance and takes the first child Animator, setting it to "on" or "broken".
 * It subscribes to the repair event, which OnDestroy unsubscribes, wires the bubble tap to collect
 * the ship reward, runs OnWharfLoad, and shows the bubble once the ship wait has passed.
 * WharfPoint gives an entrance position from entity settings.
 */
using System;
using UnityEngine;

public class Wharf : MonoBehaviour
{
    [SerializeField]
    private Animator animator;    
    
    public static Wharf Instance;

    private Mimenia.SDK.Entities.EntityBase entityWharf;
    public Mimenia.SDK.Entities.EntityBase EntityWharf
    {
        get {
            // A missing EntityView returns null without caching, so later reads retry the lookup.
            if(entityWharf == null)
            {
                var view = transform.GetComponent<EntityView>();
                if(view == null)
                {
                    return null;
                }
                else
                {
                    entityWharf = view.Entity;
                }
            }
            return entityWharf;
        }        
    }

    public Vector3 WharfPoint
    {
        get {
            if (EntityWharf != null)
            {
                Mimenia.SDK.Entities.ComponentMapObjectData om = EntityWharf.GetData<Mimenia.SDK.Entities.ComponentMapObjectData>();
                Mimenia.SDK.Entities.ComponentMapObjectSettings settings = om.Settings;
                if (settings != null)
                {
                    // The entrance offset applies only when the settings ask for it; for example,
                    // view position (10,0,5) plus entrance (1,0,-2) gives (11,0,3). Otherwise the
                    // transform position is used.
                    if (settings.SpecifyEntrance)
                    {
                        return entityWharf.ViewObjectPosition + settings.EntrancePosition;
                    }
                }
            }
            return transform.position;
        }
    }    

    private void Awake()
    {
        Instance = this;
        Init();
    }

    private void OnDestroy()
    {
        CBQuestManager.OnShipRepaired -= Quests_OnShipRepaired;
    }

    private void Init()
    {
        // Replaces the serialized animator with the first Animator on this object or its children.
        animator = Instance.GetComponentInChildren<Animator>();
        bool isComlete = Mimenia.SDK.Player.Current.Quests.ShipIsRepaired;
        animator.CrossFade(isComlete ? "on" : "broken", 0);
        CBQuestManager.OnShipRepaired += Quests_OnShipRepaired;
        // A tap on the bubble collects what the tourists bought.
        bubble.onClick = () =>
        {
            Mimenia.SDK.Player.Current.Quests.CollectShipReward();
            HideBubble();
        };
        OnWharfLoad.Execute();
        // With timer 100 and wait 60, a clock of 200 shows the bubble, since 160 < 200.
        if(Mimenia.SDK.Player.Current.Quests.ShipIsRepaired && 
            (Mimenia.SDK.Player.Current.Quests.currentShipTimer + Mimenia.SDK.Player.Current.Quests.ShipWaitTime) < Mimenia.SDK.Tools.Clocks.time)
        {
            ShowBubble();
        }
    }

    public static Action OnWharfLoad;
    [SerializeField]
    BubbleButton bubble;

    public void ShowBubble()
    {
        // Without reward items the bubble stays hidden.
        if(Mimenia.SDK.Player.Current.Quests.ShipRewardItem.Count > 0)
        {
            bubble.gameObject.SetActive(true);
        }        
    }

    public void HideBubble()
    {
        bubble.gameObject.SetActive(false);
    }

    private void Quests_OnShipRepaired()
    {
        if (animator != null)
        {
            animator.CrossFade("on", 0);
        }        
    }
}
