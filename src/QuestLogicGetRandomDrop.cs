/*
 * While the quest is active, each producer collection has a DropChance probability of granting one
 * ItemToGet, until the player holds ItemToGet.Count of it. Progress is read from the inventory, so
 * units obtained any other way count as well.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using JetBrains.Annotations;
using UnityEngine;

public class QuestLogicGetRandomDrop : QuestLogic {
    public const string Name = "Quests/GetRandomDrop";

    public const string Description = "Требуется собрать определенное количество предметов, которые становятся случайным дропом со зданий пока квест активен.";

    public Item ItemToGet;
    [Range(0f, 1f)]
    public float DropChance = 0.01f;

    protected override void OnStart() {
        if (GetProgress() >= ItemToGet.Count) {
            Complete();
        }
    }

    protected override void OnQuestBegin() {
        EntityProducer.OnCollect += OnCollect;
    }

    protected override void OnQuestEnd() {
        EntityProducer.OnCollect -= OnCollect;
    }

    private void OnCollect(EntityProducer _entityProducer) {
        int progress = GetProgress();
        // Skips once the target amount is held. Otherwise a Random.value above DropChance means no
        // drop, so 0.01 grants an item on roughly one collection in a hundred.
        if (progress >= ItemToGet.Count || (UnityEngine.Random.value > DropChance)) return;
        Player.Current.Items.AddItem(ItemToGet.id, 1, null, 0, ProcessMethod.Quiet, DisplayType.Normal);
        if (++progress >= ItemToGet.Count) {
            Complete();
        }
    }

    private int GetProgress() {
        return Player.Current.Items.ItemCount(ItemToGet.id);
    }

    public override QuestActions.Objective GetObjectivesInfo() {
        return new QuestActions.Objective(this, Language.Get("QuestGetRandomDrop") + ": " + ItemToGet.Data.name.Localize(), Language.Get("QuestGetRandomDrop_hint"), ItemToGet.Data.icon, GetProgress(), ItemToGet.Count);
    }

    public override void Show() {
        var producers = Player.Current.Entities.GetEntities<EntityProducer>();
        if (producers.Count == 0) return;
        // Prefers the nearest producer that is ready and falls back to the nearest of all
        // producers.
        var productiveProducers = producers.FindAll(t => t.IsReady());
        GameCamera.instance.ShowObject(GameCamera.instance.FindNearest((productiveProducers.Count > 0) ? productiveProducers : producers).ViewObjectTransform);
    }
}
