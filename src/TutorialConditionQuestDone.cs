/*
 * Completes a tutorial stage once one of the owner's target customers is waiting for a quest that
 * is ready. Begin keeps only the targets that are customers and checks them at once; otherwise it
 * rechecks on every player item update and every customer arrival. End removes both kinds of
 * handler.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using EntityCustomer = EntityCitizen;

public class TutorialConditionQuestDone : TutorialCondition
{
    public const string Name = "Conditions/QuestDoneCustomer";
    private List<EntityCustomer> customers;

    protected override void Begin() {
        // With no targets, or no customers among them, the stage logs an error and completes.
        if (Owner.Targets.Count == 0) {
            Debug.LogError("No targets selected. Can't select a quest");
            Complete();
            return;
        }
        
        customers = new List<EntityCustomer>();
        for (int i = Owner.Targets.Count - 1; i >= 0; i--) {
            EntityCustomer customer = Owner.Targets[i] as EntityCustomer;
            if (customer != null)
                customers.Add(customer);
        }

        if (customers.Count == 0) {
            Debug.LogError("No customers selected! Aborting!");
            Complete();
        } else {
            // The item subscription is made before the loop, so an early return on a ready
            // customer leaves it in place for End to remove.
            Player.Current.Items.ItemsUpdatedEvent += ItemsCheck;
            foreach (EntityCustomer customer in customers) {
                if (customer.IsWaitingForQuest && customer.Quest.ready) {
                    Complete();
                    return;
                }
                customer.OnArrived += CustomerCheck;
            }
        }
    }

    private void ItemsCheck(int _pId, int _pCount, Mimenia.SDK.Plugins.StatisticTag _statisticTag) {Check();}
    private void CustomerCheck(EntityCustomer _entityCustomer) {Check();}
    
    /// <summary>
    /// Completes on the first customer found both waiting and holding a ready quest.
    /// </summary>
    private void Check() {
        foreach (EntityCustomer customer in customers) {
            if (customer.IsWaitingForQuest && customer.Quest.ready) {
                Complete();
                return;
            }
        }
    }

    protected override void End() {
        Player.Current.Items.ItemsUpdatedEvent -= ItemsCheck;
        
        if (customers != null)
            foreach (EntityCustomer customer in customers) 
                customer.OnArrived -= CustomerCheck;

        customers = null;
    }
}
