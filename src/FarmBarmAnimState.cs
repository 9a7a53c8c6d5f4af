/*
 * Enumerates four animation states whose underlying values run zero to three.
 */
using UnityEngine;

public enum FarmBarmAnimState
{
    grow,
    ready,
    harvest,
    idle
}
