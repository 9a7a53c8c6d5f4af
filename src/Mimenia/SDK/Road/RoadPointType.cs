namespace Mimenia.SDK.Road
{
    /// <summary>
    /// Shape of a road cell. The plain values are the sum of its neighbours (right 1, left 2,
    /// down 4, up 8), as ReCalPointTypes adds them; the crossing shapes come after all sums.
    /// </summary>
    public enum RoadPointType
    {
        None = 0,
        Right = 1,
        Left = 2,
        LineLR = 3,
        Bottom = 4,
        Top = 8,
        LineUD = 12,
        CrossLR = 16,
        CrossTB,
        CrossLeft,
        CrossRight,
        CrossTop,
        CrossBottom,
        CrossRailway
    }
}
