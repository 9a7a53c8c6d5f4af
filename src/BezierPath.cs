/*
 * Keeps ordered path node transforms, with positions by index, their count, and a freshly built
 * reversed array.
 */
using UnityEngine;

public class BezierPath: MonoBehaviour
{
    public Transform[] nodes = new Transform[0];

    public Vector3 this[int index] { get { return nodes[index].position; } }
    public int count { get { return nodes.Length; } }

    public Transform[] reverseNodes
    {
        get
        {
            Transform[] _reversed = new Transform[nodes.Length];
            for (int i = 0; i < nodes.Length; i++)
            {
                // Index i takes node Length-1-i, so three nodes give 2, 1, 0.
                _reversed[i] = nodes[nodes.Length - 1 - i];
            }
            return _reversed;
        }
    }
}
