/*
 * Mirrors an area's unlock state onto a mode switcher: mode 1 while unlocked, otherwise 0,
 * listening only while enabled.
 */
using UnityEngine;

public class EntityModeSwitcherArea : MonoBehaviour
{
    public EntityModeSwitcher Switcher;
    public Area Area;

    void OnEnable()
    {
        if (Area != null)
            Area.OnUnlocked += OnUnlock;
    }

    void OnDisable()
    {
        if (Area != null)
            Area.OnUnlocked -= OnUnlock;
    }

    void OnUnlock(bool _unlocked)
    {
        this.Switcher.Mode = _unlocked ? 1 : 0;
    }
}
