using UnityEngine;

namespace Mimenia.SDK.Fences {
    /// <summary>
    /// The object of one fence tile; it carries no art of its own, so a tile without art stays blank.
    /// </summary>
    public class FenceView : MonoBehaviour {
    }
}
