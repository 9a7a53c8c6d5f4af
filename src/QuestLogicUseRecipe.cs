/*
 * A quest objective that counts how many times a produce job for the chosen item is enqueued
 * anywhere, and completes once that count reaches Count. It subscribes to the global enqueue event
 * when the quest begins and unsubscribes when it ends. The count is saved and restored under the
 * key "p".
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;

using JetBrains.Annotations;

using UnityEngine;


public class QuestLogicUseRecipe : QuestLogic
{
    public const string Name = "Quests/UseRecipe";
    public const string Description = "Запустить рецепт для указанного предмета указанное число раз.";


    [UsedImplicitly]
    [Tooltip("Запуск рецепта для указанного предмета")]
    public ItemData Item;
    
    [UsedImplicitly]
    public int Count;



    private EntityData producer;
    private int progress;

    protected override string Autoname()
    {
        return $"Use Recipe: {(Item != null ? Item.name : "null")}";
    }

    protected override void OnQuestBegin()
    {
        base.OnQuestBegin();

        // The producer is looked up once here and reused by Show, which falls back to a message
        // when none is found.
        producer = EntityDatabase.instance.GetProducer(Item.id);

        ComponentJobQueueData.OnGlobalProduceEnqueue += CheckBegin;
    }

    protected override void OnStart()
    {
        // Covers progress restored by Deserialize, and also a Count of zero or less, which
        // completes at once.
        if (progress >= Count)
            Complete();
    }

    protected override void OnEnd()
    {
        ComponentJobQueueData.OnGlobalProduceEnqueue -= CheckBegin;
    }

    private void CheckBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        // Jobs for any other item are ignored. For example, with Count 3 the third matching
        // enqueue brings progress to 3 and completes.
        if (_entityJob.AsItem != Item)
            return;

        ++progress;

        onProgressUpdate.Execute();

        if (progress >= Count)
            Complete();
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        return new QuestActions.Objective(this, Language.Get("QuestUseRecipe") + ": " + Item.name.CapitalLocalize() + " x " + Count, GetItemHint(Item), Item.icon, progress, Count);
    }

    public override void Show()
    {
        if (producer != null)
            ShowObject(producer);
        else
            SoaringText.instance.Init(Language.Get("QuestProducerNotFound"));
    }

    public override JsonObject Serialize()
    {
        JsonObject data = base.Serialize();
        data["p"] = progress;
        return data;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        progress = _data.Get("p", 0);
    }
}
