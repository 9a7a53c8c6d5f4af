/*
 * Tutorial step that waits for a job to start producing. With AddLacking set, Subscribe first
 * gathers the recipe components for Item across all targets and grants whatever the player lacks,
 * hidden and tagged as tutorial. It then forwards each global produce-begin event to the base
 * callback. CheckComplete refuses completion while a window is open, unless DoNotCloseWindow is
 * set.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using Object = UnityEngine.Object;

public class TutorialPrefabJobStart: TutorialPrefabJobAction
{
    public const    string Name = "Entities/JobStart";

    /// <summary>
    /// When true, missing recipe components are given to the player before the step starts.
    /// </summary>
    public bool AddLacking = false;
    
    Action checkEvent;

    protected override void Subscribe(Action _callThis)
    {
        if (AddLacking &&  Owner.Targets.Count>0)
        {
            var components = new List<Item>();
            foreach (var t in Owner.Targets)
            {
                // Targets without a job component, or without a recipe for Item, are skipped.
                var recipe = t.GetData<ComponentJobQueueData>()?.Settings.GetRecipe(Item);
                if (recipe == null)
                {
                    continue;
                }
                // Components shared by several recipes are listed once.
                PlayerItems.AddItemsToListWithoutDuplicates(recipe.Components,components);
            }

            // Whatever NotEnought returns for the gathered list is granted; a null or empty result
            // grants nothing.
            var lacking = Player.Current.Items.NotEnought(components);
            if (lacking != null && lacking.Length > 0)
            {
                Player.Current.Items.AddItems(lacking,null, StatisticTag.TUTORIAL, ProcessMethod.NoCheck,DisplayType.Hidden);
            }
        }
        checkEvent = _callThis;
        ComponentJobQueueData.OnGlobalProduceBegin += Callback;
    }
    protected override void Unsubscribe()
    {
        ComponentJobQueueData.OnGlobalProduceBegin -= Callback;
    }

    
    void Callback(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        checkEvent();
    }
    protected override bool CheckComplete(ComponentJobQueueData _job)
    {
        if (!DoNotCloseWindow && GUIManager.Instance.AnyWindowsOpened())
        {
            return false;
        }
        // Farms also count as started when they hold a drop, not only a running job.
        if(_job.Entity is EntityFarm|| _job.Entity.EntityData.Category == EntityCategory.Farm){
            return _job.GotJob() || _job.GotDrop();
        }
        return _job.GotJob();
    }
    
}
