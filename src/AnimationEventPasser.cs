/*
 * Relays an animation event call to the OnAnimationEvent subscribers.
 */
using System;
using UnityEngine;

public class AnimationEventPasser : MonoBehaviour
{
    [SerializeField]
    protected bool singleUse = false;
    public Action OnAnimationEvent;

    public void SendAnimationEvent()
    {
        OnAnimationEvent.Execute();
        if (singleUse)
        {
            // With singleUse set, all subscribers are dropped after the first call.
            OnAnimationEvent = null;
        }
    }
}
