using UnityEngine;

/// <summary>
/// The tent of a pet: its ribbon shows once the pet is tamed.
/// </summary>
public class TentGenerator : MonoBehaviour
{
	public GameObject Ribbon;

	public bool RibbonVisible
	{
		get { return Ribbon != null && Ribbon.activeSelf; }
		set
		{
			if (Ribbon != null)
				Ribbon.SetActive(value);
		}
	}
}
