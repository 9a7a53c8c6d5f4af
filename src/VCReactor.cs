using Mimenia.SDK;

using UnityEngine;

/// <summary>
/// A pack applies when its UpdateTo is at most the running version and later than the player's last
/// loaded version.
/// </summary>
[System.Serializable]
public class VCPackBase {
    // Package will apply if value <= player current application version and value is greater than player last loaded version
    public GameVersion UpdateTo = GameVersion.Current;
}

/// <summary>
/// Soft type of reactor.
/// This class allows your project app version upgrade some entities by fields.
/// </summary>
/// <typeparam name="TPack">Descriptor class for version packs</typeparam>
public abstract class VCReactor<TPack> : MonoBehaviour where TPack : VCPackBase {
    public TPack[] Packs = new TPack[0];

    protected virtual void OnEnable() {
        Player.OnVersionChanged += CallVersionChanged;
    }

    protected virtual void OnDisable() {
        Player.OnVersionChanged -= CallVersionChanged;
    }

    /// <summary>
    /// The general hook runs first, then each qualifying pack in array order.
    /// </summary>
    private void CallVersionChanged(Player _player, GameVersion _gameVersion) {
        OnVersionChanged();
        
        foreach (var pack in Packs) {
            // Packs above the running version wait for a later release; ones at or below the last
            // loaded version already applied.
            if (Player.VersionCurrent >= pack.UpdateTo && _player.VersionLoaded < pack.UpdateTo) {
                ApplyPack(_player, pack);
            }
        }
    }

    protected virtual void OnVersionChanged() {}

    protected virtual void ApplyPack(Player _player, TPack _pack) {}
}

/// <summary>
/// Soft type of reactor for MonoBehaviour components.
/// This class allows your project app version upgrade some entities by fields.
/// </summary>
public abstract class VCReactor : MonoBehaviour {
    // Enter game version or leave as is for current version
    public GameVersion TargetVersion = GameVersion.Current;

    protected virtual void OnEnable() {
        Player.OnVersionChanged += CallVersionChanged;
    }

    protected virtual void OnDisable() {
        Player.OnVersionChanged -= CallVersionChanged;
    }
    
    private void CallVersionChanged(Player _player, GameVersion _gameVersion) {
        // Fires only when the change crosses TargetVersion: the previous version is below it and
        // the running one is at or above it.
        if (_gameVersion < TargetVersion && GameVersion.Current >= TargetVersion) {
            OnVersionChanged(_player);
        }
    }
    
    protected virtual void OnVersionChanged(Player _player) {}
}
