/*
 * Holds one quest task's item, its reward items and its state, and round-trips them through a flat
 * JsonObject using numbered keys. SetQuestTaskDone or SetQuestTaskSBLoad moves the state forward.
 * Quest is marked NonSerialized and is not written by Serialize, so it comes only from a
 * constructor.
 */
using UnityEngine;
using System;
using Mimenia.SDK.Items;

[Serializable]
public class OtherQuestTask {

    [NonSerialized]
    public OtherQuestInfo Quest;

    /// <summary>
    /// Leaves Item and RewardItems null and the state at the enum's zero value.
    /// </summary>
    public OtherQuestTask(OtherQuestInfo quest) {
        this.Quest = quest;
    }

    public OtherQuestTask(OtherQuestInfo quest, Mimenia.SDK.Items.Item item, Mimenia.SDK.Items.Item[] rewards) {
        this.Quest = quest;
        this.Item = item;
        this.RewardItems = rewards;
        this._state = OtherQuestState.active;
    }

    public Mimenia.SDK.Items.Item Item { get; private set; }
    public Mimenia.SDK.Items.Item[] RewardItems { get; private set; }

    private OtherQuestState _state;

    public OtherQuestState State {
        get { return _state; }
    }

    /// <summary>
    /// Sets Quest is done, but NOT CLAIMED YET
    /// </summary>
    protected internal Mimenia.SDK.Items.Item[] SetQuestTaskDone() {
        // A second call returns null, so the rewards are handed out only on the first transition
        // to done.
        if (_state == OtherQuestState.done) return null;
        _state = OtherQuestState.done;
        return RewardItems;
    }

    internal void SetQuestTaskSBLoad() {
        _state = OtherQuestState.sbLoad;
    }

    #region Serialization

    public virtual void Deserialize(JsonObject data) {
        if (data == null)
            return;
        // Missing keys read as 0, so data without "rewCount" yields an empty reward array.
        int id = JSONHelper.Get(data, "i", 0);
        int count = JSONHelper.Get(data, "c", 0);
        Item = new Item(id, count);

        int rewCount = JSONHelper.Get(data, "rewCount", 0);
        RewardItems = new Item[rewCount];
        for (int i = 0; i < RewardItems.Length; i++) {
            id = JSONHelper.Get(data, "iR" + i, 0);
            count = JSONHelper.Get(data, "cR" + i, 0);
            RewardItems[i] = new Item(id, count);
        }

        // Only key presence matters, and "done" wins over "sbLoad" if both exist.
        _state = (data.ContainsKey("done")) ? OtherQuestState.done
                                    : (data.ContainsKey("sbLoad")) ? OtherQuestState.sbLoad
                                    : OtherQuestState.active;
    }

    public virtual JsonObject Serialize() {

        JsonObject JSON = new JsonObject();
        if (Item != null) {
            JSON.Add("i", Item.id);
            JSON.Add("c", (int)Item.Count);

        } else {
            Debug.LogError("item is null in OtherQuestTask");
        }

        if (RewardItems != null) {
            JSON.Add("rewCount", RewardItems.Length);
            var i = 0;
            foreach (var item in RewardItems) {
                if (item == null) {
                    // A null reward is written as id 0, count 0, so indices stay contiguous and
                    // Deserialize rebuilds it as Item(0, 0).
                    JSON.Add("iR" + i, 0);
                    JSON.Add("cR" + i, 0);
                    Debug.LogError("Reward item is null in OtherQuestTask");
                }

                else {
                    JSON.Add("iR" + i, item.id);
                    JSON.Add("cR" + i, (int)item.Count);
                }
                
                i++;
            }
        } else {
            // Without rewards no "rewCount" is written, so Deserialize reads 0 and creates an
            // empty array. The unindexed "iR"/"cR" keys are never read back.
            JSON.Add("iR", 0);
            JSON.Add("cR", 0);
            Debug.LogError("Reward is null in OtherQuestTask");
        }

        
        // The state is encoded as the key name. The value is always "active" and is ignored on
        // load.
        JSON.Add((_state == OtherQuestState.done) ? "done"
            : ((_state == OtherQuestState.sbLoad) ? "sbLoad" : "active"),
            "active");

        return JSON;
    }

    #endregion
}
