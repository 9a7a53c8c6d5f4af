namespace Mimenia.SDK.Fences {
    /// <summary>
    /// The side(s) of its house that a fence tile stands on, as the road's neighbour mask: right 1,
    /// left 2, down 4, up 8; a corner tile has two (Right | Up = 9).
    /// </summary>
    [System.Flags]
    public enum Direction {
        None = 0,
        Right = 1,
        Left = 2,
        Down = 4,
        Up = 8
    }
}
