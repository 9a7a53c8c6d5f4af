/*
 * Shows or hides a fence object according to the unlock state of the zones in Dependencies. It
 * re-evaluates when any zone's timer starts or ends and when a dependency raises its own unlock
 * event, and it drops these handlers in OnDestroy. A closed-zone fence stays visible until some
 * dependency is unlocked or timing. An openable fence shows only while a dependency can be opened
 * and is neither open nor timing.
 */
using Mimenia.SDK;
using System;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using UnityEngine;

/// <summary>
/// Поведение забора
/// </summary>
[SelectionBase]
public class AreaBorder : MonoBehaviour
{
    public enum ShowMode
    {
        /// <summary>
        /// Показываем, когда территория закрыта
        /// </summary>
        ShowWhenClosed,

        /// <summary>
        /// Показываем, когда можно открыть территорию
        /// </summary>
        ShowWhenOpenable
    }

    public ShowMode Mode = ShowMode.ShowWhenClosed;
    public Area[] Dependencies = new Area[0];

    private void Awake()
    {
        // Static timer events are shared by all zones, so every fence re-checks whenever any
        // zone's timer changes.
        Area.OnTimerBegin += Check;
        Area.OnTimerEnd += Check;

        if (Dependencies != null)
        {
            for (int i = Dependencies.Length - 1; i >= 0; i--)
            {
                if (Dependencies[i] != null)
                {
                    Dependencies[i].OnUnlocked += Check;
                }
            }
        }
    }

    private void OnDestroy()
    {
        Area.OnTimerEnd -= Check;
        Area.OnTimerBegin -= Check;

        if (Dependencies != null)
        {
            for (int i = Dependencies.Length - 1; i >= 0; i--)
            {
                if (Dependencies[i] != null)
                {
                    Dependencies[i].OnUnlocked -= Check;
                }
            }
        }
    }

    /// <summary>
    /// These overloads adapt the different event signatures to the parameterless Check.
    /// </summary>
    private void Check(Player _player, bool _b)
    {
        Check();
    }

    private void Check(Area area)
    {
        Check();
    }

    private void Check(bool _b)
    {
        Check();
    }

    private void Check()
    {
        bool _show = false;

        switch (Mode)
        {
            case ShowMode.ShowWhenClosed:
                _show = true;
                for (int i = Dependencies.Length - 1; i >= 0; i--)
                {
                    // A closed-zone fence hides as soon as any dependency is unlocked or has a
                    // running timer; empty slots are skipped, as in Awake.
                    if (Dependencies[i] != null && (Dependencies[i].Unlocked || AreaManager.instance.AreasInProgress.Contains(Dependencies[i])))
                    {
                        _show = false;
                        break;
                    }
                }
                break;

            case ShowMode.ShowWhenOpenable:
                _show = false;
                // Scanning from the last dependency, the first openable one decides the result; if
                // none is openable, the fence stays hidden.
                for (int i = Dependencies.Length - 1; i >= 0; i--)
                {
                    if (Dependencies[i] != null && Dependencies[i].EnabledForOpen)
                    {
                        _show = !Dependencies[i].Unlocked && !AreaManager.instance.AreasInProgress.Contains(Dependencies[i]);
                        break;
                    }
                }
                break;
        }

        // Deactivating the fence keeps its subscriptions, because OnDestroy does not run, so a
        // later event can show it again.
        gameObject.SetActive(_show);
    }
}
