/*
 * Holds this object's world rotation level while the wheel spins.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookDown : MonoBehaviour {

	void LateUpdate () {
		if (UIRoulette.rolling)
		{
			transform.rotation = Quaternion.Euler(Vector3.zero);
		}
	}
}
