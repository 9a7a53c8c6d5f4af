using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of GUIItem cells made from one template under a container: cells are reused by index,
/// created from the template when asked to, and hidden by Clear.
/// </summary>
public class GUIList : MonoBehaviour
{
	[SerializeField] private GUIItem prefab;
	[SerializeField] private Transform container;

	private readonly List<GUIItem> elements = new List<GUIItem>();

	/// <summary>
	/// The cell at index, shown; missing cells up to it are made when create is set, else null.
	/// </summary>
	public GUIItem getElement(int index, bool create = true)
	{
		while (create && elements.Count <= index)
		{
			var element = Instantiate(prefab, container != null ? container : transform);
			element.index = elements.Count;
			element.gameObject.SetActive(false);
			elements.Add(element);
		}
		if (index < 0 || index >= elements.Count)
			return null;
		elements[index].gameObject.SetActive(true);
		return elements[index];
	}

	/// <summary>
	/// Hides the cells from index _from on.
	/// </summary>
	public void Clear(int _from = 0)
	{
		for (int i = _from; i < elements.Count; i++)
			elements[i].gameObject.SetActive(false);
	}

	private void Awake()
	{
		// The template itself is not a cell.
		if (prefab != null && prefab.transform.IsChildOf(transform))
			prefab.gameObject.SetActive(false);
	}
}
