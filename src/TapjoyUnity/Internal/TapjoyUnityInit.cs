/*
 * Bridges Unity scene management into the Tapjoy cross-platform layer the first time any instance
 * wakes. Awake installs the Android API binding and forwards scene change, load and unload events.
 * It also assigns UnityDependency delegates for scene count, active scene, scene lookup and JSON
 * serialization. Wrap turns each Scene into a SceneCompat snapshot.
 */
using UnityEngine;
using TapjoyUnity;
using UnityEngine.SceneManagement;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Static, so one guard covers every instance; later components skip registration, which
        /// avoids duplicate event subscriptions.
        /// </summary>
        private static bool initialized = false;

        private void Awake()
        {
            if (!initialized)
            {
                // ensure this runs only once per Play-mode session
                initialized = true;
                ApiBindingAndroid.Install();

                // forward the listeners to the cross-platform layer
                SceneManager.activeSceneChanged += (oldScene, newScene) => { UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene)); };
                SceneManager.sceneLoaded += (scene, mode) => { UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode); };
                SceneManager.sceneUnloaded += (scene) => { UnityDependency.OnSceneUnloaded(Wrap(scene)); };

                UnityDependency.sceneCount = () => { return SceneManager.sceneCount; };
                UnityDependency.GetActiveScene = () => { return Wrap(SceneManager.GetActiveScene()); };
                UnityDependency.GetSceneAt = (index) => { return Wrap(SceneManager.GetSceneAt(index)); };
                UnityDependency.ToJson = JsonUtility.ToJson;
            }
        }

        static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
