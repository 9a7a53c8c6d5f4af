namespace Mimenia.SDK.Plugins
{
    /// <summary>
    /// Why an item count changed, passed with every item update for the statistics.
    /// UNDEFINED is 0, what a plain 0 passed by callers means.
    /// </summary>
    public enum StatisticTag
    {
        UNDEFINED,
        BUY,
        BUILD,
        BUILDING,
        CRAFT,
        VIRTUALWINS,
        SPENDIAMONDS,
        SPEEDUP,
        SPEEDUP_CAR,
        RECIPE,
        RECIPE_SPEEDUP,
        SLOTBUY,
        STORAGE,
        EXTRACTION,
        QUEST,
        QUEST_STATION,
        DELIVERY_REWARD,
        LEVELUP,
        TUTORIAL,
        Achievement,
        CollectionBox,
        Festival,
        boat,
        COUPON,
        TapJoy,
        VOTE_REQUEST,
        VOTE_FOLLOW,
        TOWN_NAMED
    }
}
