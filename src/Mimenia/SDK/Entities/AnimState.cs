using System;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// One entity state (its byte Index) and the Animator state that plays for it (ComponentAnimatorSettings).
    /// </summary>
    [Serializable]
    public struct AnimState
    {
        public byte Index;
        public string Name;
    }
}
