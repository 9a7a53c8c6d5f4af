/*
 * Unity component that fixes the target platform as a compile-time Android constant.
 */
using UnityEngine;
using Mimenia.SDK.Config;


public class Game : MonoBehaviour {
    public const PlatformTypes platform = PlatformTypes.ANDROID;

    void Awake() {
    }
}
