using UnityEngine;

/// <summary>
/// A plain behaviour that marks an object as the game's own (as the copies of a tiled area's highlight).
/// </summary>
public class MonoBase : MonoBehaviour
{
}
