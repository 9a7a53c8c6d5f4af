/*
 * Shows the time between a target moment and Clocks.time. The Active setter calls Init when set
 * true and stops the coroutines when set false. SetProgress stores the difference in delta.
 */
using UnityEngine;
using System.Collections;
using System;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;

public class UIQuestTimer : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text timeText;

    private long delta = 0;

    public bool Active
    {
        set
        {
            if (value)
                Init();
            else
                StopAllCoroutines();

        }
    }

    public void Init()
    {
    }

    void SetProgress(long _seconds)
    {
        // For a target of 1000 and a time of 940, delta is 60; a past target gives a negative
        // delta and shows its absolute value.
        delta = _seconds - Clocks.time;
        timeText.text = Clocks.SecToTime((Math.Abs(delta)));
    }

    IEnumerator UpdateProgress()
    {
        while (delta > 0)
        {
            yield return new WaitForSeconds(1f);
        }
    }
}
