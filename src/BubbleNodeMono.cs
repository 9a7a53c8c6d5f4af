using UnityEngine;

/// <summary>
/// Sits on an entity's bubble node to run the node's bubble timers.
/// </summary>
public class BubbleNodeMono : MonoBehaviour {
}
