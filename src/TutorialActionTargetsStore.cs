/*
 * Keeps five numbered slots of saved entity and UI targets, either per root stage controller or in
 * one global array. Replace overwrites a slot from the owner's current targets, Add appends them,
 * Load copies a slot back into the owner, and Clear empties the slot reference. Per-root slots are
 * dropped when their root stops, while global slots are never dropped here.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Сохраняет/добавляет/загружает цели из слота в зависимости от параметров.
/// </summary>
public class TutorialActionTargetsStore : TutorialAction
{
    public const string Name = "Targets/StoreTargets";

    private const int StoreSize = 5;

    [Range(0, StoreSize - 1)] public int Slot;

    public StoreAction Action;

    public bool UseGlobalStorage;



    protected override string Autoname()
    {
        return base.Autoname() + ": " + Action + ", Slot " + Slot;
    }

    public enum StoreAction
    {
        Replace,
        Add,
        Clear,
        Load
    }

    private static readonly Dictionary<ITutorialStageController, StoredData[]> Store =
            new Dictionary<ITutorialStageController, StoredData[]>();

    private static readonly StoredData[] GlobalStore = new StoredData[StoreSize];

    private class StoredData
    {
        public List<EntityBase> Entities = new List<EntityBase>();
        public List<GameObject> UI = new List<GameObject>();
    }

    protected override void Begin()
    {
        // Removing and then adding keeps one stop hook per action instance and root.
        Root.OnStopEvent -= OnOwnerStopped;
        Root.OnStopEvent += OnOwnerStopped;

        StoredData[] storedTargetses;

        // Clear returns before any storage is created, so clearing an unused per-root store does
        // nothing.
        if (Action == StoreAction.Clear)
        {
            if (!UseGlobalStorage)
            {
                if (Store.TryGetValue(Root, out storedTargetses))
                {
                    storedTargetses[Slot] = null;
                }
            }
            else
            {
                GlobalStore[Slot] = null;
            }
            Complete();
            return;
        }

        if (UseGlobalStorage)
        {
            storedTargetses = GlobalStore;
        }
        else if (!Store.TryGetValue(Root, out storedTargetses))
        {
            storedTargetses = new StoredData[StoreSize];
            Store.Add(Root, storedTargetses);
        }

        StoredData slotData = storedTargetses[Slot];
        // An empty slot is created on first use, so Load from an unfilled slot empties the owner's
        // targets.
        if (slotData == null)
        {
            slotData = new StoredData();
            storedTargetses[Slot] = slotData;
        }

        switch (Action)
        {
            case StoreAction.Replace:
                slotData.Entities.Clear();
                slotData.UI.Clear();

                slotData.Entities.AddRange(Owner.Targets);
                slotData.UI.AddRange(Owner.UITargets);
                break;

            case StoreAction.Add:
                // Add keeps duplicates: a target stored twice appears twice after Load.
                slotData.Entities.AddRange(Owner.Targets);
                slotData.UI.AddRange(Owner.UITargets);
                break;

            case StoreAction.Load:
                Owner.Targets.Clear();
                Owner.UITargets.Clear();
                Owner.Targets.AddRange(slotData.Entities);
                Owner.UITargets.AddRange(slotData.UI);
                GameCamera.UpdateRestrictions();
                break;
        }

        Complete();
    }

    private void OnOwnerStopped(ITutorialStageController _tutorialStageController)
    {
        // Only the per-root store is removed; the global array is left untouched.
        if (!object.ReferenceEquals(_tutorialStageController, null))
        {
            Store.Remove(_tutorialStageController);
        }
    }
}
