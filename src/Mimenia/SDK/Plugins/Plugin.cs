using UnityEngine;

using Mimenia.Kit.UI;
using Mimenia.SDK.Config;

namespace Mimenia.SDK.Plugins {
    public class Plugin : MonoBehaviour {
        [EnumFlagsNon2]
        [SerializeField]
        private PlatformType platforms;
        private void Awake() {
            int pl = (int)platforms;
            int ct = (int)Mimenia.SDK.Config.CurrentBundle.platform;
            // Bit n marks platform value n; bit 31 makes the int negative and fails.
            bool on = ( pl & (1 << ct) ) > 0;
            if (!on) {
                // Destroy waits until frame end; deactivating first stops the object running
                // meanwhile.
                this.gameObject.SetActive(false);
                Destroy(this.gameObject);
            }
        }
    }

}
