/*
 * Removes its own GameObject on Awake unless the serialized platform flags include the current
 * bundle's platform.
 */
using UnityEngine;

using Mimenia.Kit.UI;
using Mimenia.SDK.Config;

namespace Mimenia.SDK.Plugins {
    public class Plugin : MonoBehaviour {
        [EnumFlagsNon2]
        [SerializeField]
        private PlatformType platforms;
        private void Awake() {
            int platformMask = (int)platforms;
            int current = (int)Mimenia.SDK.Config.CurrentBundle.platform;
            // The current platform value is a bit index, so platform 2 tests mask bit 4.
            bool enabled = ( platformMask & (1 << current) ) > 0;
            if (!enabled) {
                // Deactivating stops the object at once, since Destroy only completes after the
                // current frame.
                this.gameObject.SetActive(false);
                Destroy(this.gameObject);
            }
        }
    }

}
