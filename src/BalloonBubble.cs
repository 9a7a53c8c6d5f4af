/*
 * Floats a bubble upward: Reset picks one of three sprites at random and restarts a coroutine that
 * lifts the object from its local origin.
 */
using System.Collections;

using UnityEngine;

public class BalloonBubble : Bubble
{
    public SpriteRenderer image;
    public Sprite[] sprite = new Sprite[3];

    private Coroutine moveRoutine;

    /// <summary>
    /// Each run starts at the local origin, so y after t seconds is 3t; after 0.5 s the bubble sits
    /// 1.5 units up.
    /// </summary>
    IEnumerator MoveUp()
    {
        var trans = transform;
        var curPos = Vector3.zero;
        while (true)
        {
            curPos.x = 0;
            curPos.z = 0;
            curPos.y = curPos.y + 3 * Time.deltaTime;

            trans.localPosition = curPos;
            yield return null;
        }
    }

    public void Reset()
    {
        image.sprite = sprite[Random.Range(0, 3)];

        // The old routine is stopped first so that two loops never write the position at once.
        if (moveRoutine != null)
            StopCoroutine(moveRoutine);
        moveRoutine = StartCoroutine(MoveUp());
    }

    public void StopBaloon()
    {
        if (moveRoutine != null)
            StopCoroutine(moveRoutine);
        moveRoutine = null;
        Destroy(this);
    }
}
