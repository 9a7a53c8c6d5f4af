/*
 * Orders child SpriteRenderers by depth toward the camera. Reset ranks them once into orders 0 to
 * n-1. While enabled, a coroutine runs every 0.1 seconds and sets each order to the rounded offset
 * from this object along the camera's reversed forward axis, times 1000, so nearer sprites draw on
 * top.
 */
using System;
using System.Collections;
using UnityEngine;

public class SpriteSorter : MonoBehaviour
{
	public SpriteRenderer[] Renderers;
	private Coroutine sortingRoutine;
    
	void Reset ()
	{
		Renderers = GetComponentsInChildren<SpriteRenderer>(true);
		var fwd = -Camera.main.transform.forward * 1000f;
		Vector3 cameraPos = Camera.main.transform.position;
		// Sorts ascending by position along fwd, so the renderer nearest the camera ends up last
		// and then receives the highest order.
		Array.Sort(Renderers, (l,r) => Math.Sign(Vector3.Dot(fwd, l.transform.position-cameraPos) - Vector3.Dot(fwd, r.transform.position-cameraPos)));
		for (int i = Renderers.Length-1; i >= 0; i--)
			Renderers[i].sortingOrder = i;
	}
    
	void OnEnable ()
	{
		if (Renderers == null)
			Renderers = GetComponentsInChildren<SpriteRenderer>(true);
        
		this.StartCoroutine(SortingRoutine(), ref sortingRoutine);
	}

	void OnDisable ()
	{
		this.StopCoroutine(ref sortingRoutine);
	} 
    
	void OnTransformChildrenChanged ()
	{
		// Passing true includes renderers on inactive children.
		Renderers = GetComponentsInChildren<SpriteRenderer>(true);
	}
    
	IEnumerator SortingRoutine()
	{
		var fwd = -Camera.main.transform.forward * 1000f;
			var waiter = new WaitForSeconds(.1F);
			OnTransformChildrenChanged();
        
			while (true) {
			yield return waiter;
			var rootPos = transform.position;
			foreach (var sr in Renderers)
				sr.sortingOrder = Mathf.RoundToInt(Vector3.Dot(fwd, sr.transform.position-rootPos));
		}
	}
}
