using System;

/// <summary>
/// Sets the method applied to pick subitems
/// </summary>
public enum AudioPickSubItemMode
{
    /// <summary>
    /// Disable subitems
    /// </summary>
    Disabled,
    /// <summary>
    /// Picks random subitems several times in a row, in this case there is no guarantee that the next item will be different than from the last time.
    /// </summary>
    Random,
    /// <summary>
    /// Similar to Random, but ensures that the next item will be different than the last time.
    /// </summary>
    RandomNotSameTwice,
    /// <summary>
    /// Sequentially picks one subitem after another.
    /// </summary>
    Sequence,
    /// <summary>
    /// Sequentially picks one subitem after another, but at the start, the subitem is picked at random.
    /// </summary>
    SequenceWithRandomStart,
    /// <summary>
    /// Starts all subitems simultaneously.
    /// </summary>
    AllSimultaneously,
    /// <summary>
    /// Picks random pair of two subitems and plays them simultaneously.
    /// </summary>
    TwoSimultaneously,
    /// <summary>
    /// Starts the looped sequence with the first subitem.
    /// </summary>
    StartLoopSequenceWithFirst,
    /// <summary>
    /// Has no summary; its picking rule is not described here.
    /// </summary>
    RandomNotSameTwiceOddsEvens,
}
