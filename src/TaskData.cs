using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;

/// <summary>
/// A quest generator: the goods its quests may ask for, how many, the reward per unit asked,
/// and the premade quests given first, in order.
/// </summary>
public class TaskData : DatabaseEntry
{
    /// <summary>
    /// Goods that may be asked; Count is the most of each one asked at a time.
    /// </summary>
    public List<Item> Requests = new List<Item>();

    public int MinTasks = 1;
    public int MaxTasks = 2;

    /// <summary>
    /// Reward per unit asked, in coins and experience, times the item's BasicPrice.
    /// </summary>
    public float CoinsKoef = 1f;
    public float ExpKoef = 0.5f;

    public List<PremadeQuest> PremadeQuests = new List<PremadeQuest>();

    [Serializable]
    public class PremadeQuest
    {
        /// <summary>
        /// Unique over all generators, so a completed premade quest is remembered by it.
        /// </summary>
        public string ComplexID;
        public List<Item> Tasks = new List<Item>();
        public List<Item> Reward = new List<Item>();
    }

    public override string GetCategoryKey()
    {
        return "Main";
    }

    public override byte GetCategoryID()
    {
        return 0;
    }

    public override void SetCategory(byte _categoryID)
    {
    }
}
