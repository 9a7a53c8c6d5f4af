/*
 * Shows a job queue as one cell for the running job plus up to four queued slots, all filled from
 * ComponentJobQueueData. Init first opens or locks each slot, then copies the job list into a
 * queue: the first job goes to the current cell and the rest go to the slots in order. BuySlot and
 * nextSlot rely on the data stored by Init.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Plugins;
using System.Collections.Generic;
using UnityEngine;

public class TaskPanel : MonoBehaviour
{
    [SerializeField]
    TaskItem currentItem;
    [SerializeField]
    TaskItem[] slots = new TaskItem[4];

    ComponentJobQueueData data;

    public void Init(ComponentJobQueueData jobData)
    {
        data = jobData;
        gameObject.SetActive(true);
        // The running job's cell is always open.
        currentItem.OpenSlot(true);
        // Init slots
        int slotCount = jobData.GetQueueSlots();
        // The count is capped at 4, so 6 becomes 4; any cells beyond slotCount are locked.
        if (slotCount >= 5)
        {
            slotCount = 4;
        }
        for (int i = 0; i < slots.Length; i++)
        {
            if (i < slotCount)
            {
                slots[i].OpenSlot(true);
            }
            else
            {
                // Prices are asked with a 1-based slot number: slots[2] asks SlotPrice(3).
                slots[i].OpenSlot(false, jobData.SlotPrice(i + 1));
            }
        }
        // Init Jobs
        Queue<EntityJob> jobs = jobData.GetJobs() != null ? new Queue<EntityJob>(jobData.GetJobs()) : null;
        if (jobs != null && jobs.Count > 0)
        {
            currentItem.InitCurrentJob(jobs.Dequeue());
            foreach (TaskItem s in slots)
            {
                if (jobs.Count > 0)
                {
                    s.InitNextJobs(jobs.Dequeue().ID);
                }
                else if (s.open)
                {
                    // Only open slots turn empty; locked slots keep their price state.
                    s.Empty = true;
                }
            }
        }
        else
        {
            currentItem.Empty = true;
            foreach (TaskItem s in slots)
            {
                if (s.open)
                {
                    s.Empty = true;
                }
            }
        }
    }

    /// <summary>
    /// Buys the next locked slot of the queue for its gems (the queue then shows anew); the bank opens when
    /// the gems are short.
    /// </summary>
    public void BuySlot()
    {
        if (!data.SlotPurchase())
            UIBank.ShowGem(StatisticTag.SLOTBUY);
    }

    /// <summary>
    /// Returns the running job's cell if it is free, otherwise the first open empty slot, or null
    /// when all are taken.
    /// </summary>
    public TaskItem nextSlot()
    {
        if (currentItem.Empty)
        {
            return currentItem;
        }
        foreach (TaskItem s in slots)
        {
            if (s.Empty && s.open)
            {
                return s;
            }
        }
        return null;
    }

}
