/*
 * Forwards IClickable taps to the onTap delegate; if none is set, it does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnTapListener : MonoBehaviour, IClickable
{
    public delegate void EventHandler();

	public EventHandler onTap;

	public void OnTap()
    {
		if (onTap != null) {
			onTap ();
		}
	}
}
