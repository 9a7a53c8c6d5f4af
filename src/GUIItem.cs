using UnityEngine;

/// <summary>
/// One row or cell of a GUIList; index is its place in the list.
/// </summary>
public class GUIItem : MonoBehaviour
{
	public int index;
}
