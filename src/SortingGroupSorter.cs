/*
 * Keeps a SortingGroup on this object only while some child has one at or below it. Every half
 * second, it sets each such group's sorting order from its depth along the camera's reversed
 * forward axis, measured in this object's local space. The group list is rebuilt when children
 * change and once when the routine starts.
 */
using System.Collections;
using System.Collections.Generic; using UnityEngine.Rendering;
using UnityEngine;

public class SortingGroupSorter : MonoBehaviour
{
	private Coroutine sortingRoutine;
	private List<SortingGroup> childGroups = new List<SortingGroup>();
    
	private void OnEnable()
	{
		this.StartCoroutine(SortingRoutine(), ref sortingRoutine);
	}

	private void OnDisable()
	{
		this.StopCoroutine(ref sortingRoutine);
	}

	void OnTransformChildrenChanged ()
	{
		childGroups.Clear();
		foreach (Transform t in transform) {
			// Takes only the first group found under each direct child.
			SortingGroup sg = t.GetComponentInChildren<SortingGroup>();
			if (sg != null) {
				childGroups.Add(sg);
			}
		}

		SortingGroup ownGroup = GetComponent<SortingGroup>();
		// Acts only on a mismatch. If children have groups but this object has none, one is added.
		// If no child has a group but this object does, its group is destroyed.
		if ((childGroups.Count != 0) == (ownGroup == null)) {
			if (ownGroup == null) {
				gameObject.AddComponent<SortingGroup>();
			} else {
				Destroy(ownGroup);
			}
		}
	}
    
	IEnumerator SortingRoutine()
	{
		yield return null;
		// The direction is read once, after one frame. The factor of 1000 keeps small depth
		// differences distinct after rounding: 0.0042 becomes 4.
		var fwd = -Camera.main.transform.forward * 1000F;
			var waiter = new WaitForSeconds(0.5F);
			OnTransformChildrenChanged();
        
			if (childGroups == null) {
			sortingRoutine = null;
				yield break;	// nothing to sort at all
			}
        
			while (true) {
			yield return waiter;
            
		
			foreach (var sg in childGroups)
				// Relative to this object, as a group found below a child is not a direct child.
				sg.sortingOrder = Mathf.RoundToInt(Vector3.Dot(fwd, transform.InverseTransformPoint(sg.transform.position)));
		}
	}
}
