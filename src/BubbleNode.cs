/*
 * Empty marker component; entities pass theirs to Bubbles to place bubble groups.
 */
using UnityEngine;

public class BubbleNode : MonoBehaviour {
}
