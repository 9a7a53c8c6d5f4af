/*
 * Whenever the component is validated, reorders the children so that those closest to Point in
 * world space come first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortByDistance : MonoBehaviour
{
    [VectorPositioner]
    public Vector3 Point;

    private void OnValidate()
    {
        var list = new List<Transform>(transform.childCount);
        foreach (Transform child in transform)
            list.Add(child);
        list.Sort((l, r) =>
        {
            var lm = (l.position - Point).sqrMagnitude;
            var rm = (r.position - Point).sqrMagnitude;
            if (lm > rm)
                return 1;
            if (lm < rm)
                return -1;
            return 0;
        });
        // Each child is given its index in the sorted list.
        for (int i = list.Count - 1; i >= 0; --i)
            list[i].SetSiblingIndex(i);
    }
}
