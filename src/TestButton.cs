/*
 * Hides its game object as soon as the component wakes, so the button starts inactive.
 */
using UnityEngine;

public class TestButton : MonoBehaviour
{
	public void Awake()
	{
		gameObject.SetActive(false);
	}
}
