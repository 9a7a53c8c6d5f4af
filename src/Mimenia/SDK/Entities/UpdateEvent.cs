using System;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Which updates a component's data receives ([ComponentUpdate]); PerSecond is SecondUpdate under its other name.
    /// </summary>
    [Flags]
    public enum UpdateEvent : byte
    {
        Noone = 0,
        FrameUpdate = 1,
        SecondUpdate = 2,
        PerSecond = SecondUpdate
    }
}
