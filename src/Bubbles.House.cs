/*
 * Turns producer lifecycle events and producer drags into bubbles above producer entities, for the
 * current player only. Init subscribes once at load. When a producer becomes ready, ShowBubble
 * puts one icon per distinct drop ID into the "ind" slot. On start or collect with no drop
 * waiting, all bubbles are hidden. On idle, a one-second coroutine on the node's runner swaps
 * "ind" for the BZzz bubble. Dragging a producer shows a "reciept" hint over matching idle
 * producers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

public static class HouseBubbleCreator
{
    #region Init

    /// <summary>
    /// Unity calls this static method after load with no instance; nothing here unsubscribes the
    /// handlers.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        EntityProducer.OnReady += ShowBubble;
        EntityProducer.OnIdle += OnIdle;
        // Collecting and starting share one handler, since both may leave the producer with
        // nothing to show.
        EntityProducer.OnCollect += OnStart;
        EntityProducer.OnStart += OnStart;
        UIEventManager.OnProducerDragStart += OnProducerDragStart;
    }

    static void OnProducerDragStart(EntityBase entity)
    {
        // Builders and other players' entities get no hints.
        if (!entity.Player.IsCurrent() || entity is EntityBuilder) return;
        // Farms are matched by IsAnimal rather than by category, so dragging an animal farm marks
        // only animal farms.
        var entities = entity.EntityData.Category != EntityCategory.Farm 
            ? entity.Player.Entities.GetEntities(entity.EntityData.Category)
            : entity.Player.Entities.GetEntities(t => t is EntityFarm && ((EntityFarm) t).IsAnimal == ((EntityFarm)entity).IsAnimal );
        foreach (var o in entities)
        {
            var house = o as EntityProducer;
            // The as-cast skips entities that are not producers; busy producers get no hint.
            if (house != null && house.IsIdle())
            {
                var recipes= house.jobs.Settings.RecipeList;
                if (recipes.Count > 0 && recipes[0].Components.Count > 0)
                {
                    // Shows the first component of the first recipe as the hint (a recipe without
                    // components has none).
                    var curItem = recipes[0].Components[0];
                    Bubbles.ShowCustom(o.BubbleNode, "reciept", Bubbles.BItem((int)curItem.Count, curItem.Data.icon ));
                }
            }
        }
    }

    static void OnStart(EntityProducer _entityProducer)
    {
        if(!_entityProducer.Player.IsCurrent()) return;
		// While a drop is waiting, bubbles are kept so its icon stays; otherwise all are cleared.
		if (!_entityProducer.jobs.GotDrop ()) {

			if (_entityProducer.ViewObject == null)
				return;

			Bubbles.HideAll (_entityProducer.BubbleNode, true);
		}
    }

    static void OnIdle(EntityProducer _entityProducer)
    {
        if (_entityProducer.ViewObject == null || !_entityProducer.Player.IsCurrent()) return;
        // Working or holding a drop means the producer is not really idle, so no idle bubble is
        // shown.
        if (_entityProducer.jobs.GotJob() || _entityProducer.jobs.GotDrop()) return;
        var node = Bubbles.GetBubbleNodeMono(_entityProducer.BubbleNode);
        // Stopping first cancels a timeout from an earlier idle event, so repeated idle events
        // restart the one-second wait instead of stacking.
        node.StopAllCoroutines();
        node.StartCoroutine(Timeout(ChangeBubble, _entityProducer));
    }

    static IEnumerator Timeout<T>(Action<T> _action, T _argument)
    {
        yield return new WaitForSeconds(1f);
        _action.Execute(_argument);
    }

    static void ChangeBubble(EntityProducer _entityProducer)
    {
        // The slot is hidden with no delay before the new bubble goes in; houses get only the
        // hide.
        Bubbles.Hide(_entityProducer.BubbleNode, "ind", 0f);
        if(!(_entityProducer is EntityHouse)) Bubbles.ShowCustom(_entityProducer.BubbleNode, "ind", Bubbles.BZzz());
    }

    static void HideBubble(EntityProducer _entityProducer)
    {
        Bubbles.Hide(_entityProducer.BubbleNode, "ind", 0f);
    }

    static void ShowBubble(EntityProducer _house)
    {
        if(!_house.Player.IsCurrent()) return;
        var node = _house.BubbleNode;
        if (node == null) return;
        if (_house.ViewObject != null)
        {
            Bubbles.StopNodeRoutines(node);
        }
        var drop = _house.GetDrop();
        // An empty drop leaves existing bubbles untouched.
        if (drop.Length == 0) return;

        var bubbles = new List<Bubble>(drop.Length);           
        var ids = new List<int>(drop.Length);
		for (int i = 0; i < drop.Length; i++)
		{
            var entityDrop = drop[i];
            // Duplicate IDs are skipped: drops [A, A, B] give two bubbles, A then B, in first-seen
            // order.
            if (ids.Contains(entityDrop.ID)) continue;
            ids.Add(entityDrop.ID);
            bubbles.Add(Bubbles.BDrop( entityDrop.AsItem.icon ));
	    }
        // Uses the same "ind" slot that ChangeBubble replaces.
        Bubbles.ShowCustom(_house.BubbleNode, "ind", 2f, bubbles.ToArray());
    }
    #endregion

}
