namespace Mimenia.SDK.Items
{
    /// <summary>
    /// How an addition treats the storage size.
    /// </summary>
    public enum ProcessMethod : byte
    {
        /// <summary>Refused whole, and nothing added, when it does not fit.</summary>
        Reject,
        /// <summary>The part that fits is added, the rest is dropped.</summary>
        SkipNotAllow,
        /// <summary>Added whole, the storage size is not checked.</summary>
        NoCheck,
        /// <summary>Added whole with no display effect.</summary>
        Quiet,
        /// <summary>Added whole, its effect is shown at once even while effects are held back.</summary>
        Instant,
        /// <summary>Added whole: a grant from outside the game (store, offers) is never refused.</summary>
        Final
    }
}
