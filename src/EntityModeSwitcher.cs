using UnityEngine;

/// <summary>
/// A view in one of several modes (as a zone's look while locked and once open): of its Modes objects, only the one
/// of the current Mode is shown.
/// </summary>
public class EntityModeSwitcher : MonoBehaviour
{
	public GameObject[] Modes = new GameObject[0];

	private int mode;

	public int Mode
	{
		get { return mode; }
		set
		{
			mode = value;
			for (int i = 0; i < Modes.Length; i++)
				if (Modes[i] != null)
					Modes[i].SetActive(i == mode);
		}
	}
}
