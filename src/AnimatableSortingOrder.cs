/*
 * Copies a float field into the sorting order of this object's Renderer and SortingGroup every
 * 0.08 seconds during play. Awake seeds the float from the components' current order, and the
 * group's value wins when both exist.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class AnimatableSortingOrder : MonoBehaviour {

	[Tooltip("Слой")]
	public float sortingLayer;

	private Renderer sr;
	private SortingGroup sg;

	private static WaitForSeconds waiter = new WaitForSeconds(0.08F);

	void Awake () {
		sr = GetComponent<Renderer>();
		sg = GetComponent<SortingGroup>();
		if (sr != null) {
			sortingLayer = sr.sortingOrder;
		}
		if (sg != null) {
			sortingLayer = sg.sortingOrder;
		}
	}

	void OnEnable () {
		if (!Application.isPlaying)
			return;

		// Stops loops left from an earlier enable so that re-enabling doesn't run two writers at
		// once.
		StopAllCoroutines();

		if (sr != null)
			StartCoroutine(SpriteSorter());

		if (sg != null)
			StartCoroutine(GroupSorter());
	}

	IEnumerator SpriteSorter () {
		while (true) {
			// The cast truncates toward zero: 2.9 gives 2 and -1.5 gives -1.
			var layer = (int)sortingLayer;
			sr.sortingOrder = layer;
			yield return waiter;
		}
	}

	IEnumerator GroupSorter () {
		while (true) {
			var layer = (int)sortingLayer;
			sg.sortingOrder = layer;
			yield return waiter;
		}
	}
}
