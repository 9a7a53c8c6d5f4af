using System;
using UnityEngine;

/// <summary>
/// The training animations. A name is the Animator state and the Language key at once; the names
/// come with the window's data.
/// </summary>
public enum TraningAnimationEnum
{
    camera_move,
}

/// <summary>
/// One training animation of the window: the animator that plays it.
/// </summary>
[Serializable]
public class TraningAnimation
{
    public TraningAnimationEnum State;
    public Animator Animation;
}
