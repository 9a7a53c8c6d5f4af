/*
 * Every frame, turns this transform to face the main camera through
 * Billboard.ApplyBillboardRotation.
 */
using UnityEngine;

public class BillboardRealtime : MonoBehaviour
{
	public bool NullifyZ = true;
    
	private void Update()
	{
		Billboard.ApplyBillboardRotation(transform, Camera.main, applyZero: false, revert: false, nullifyZ: NullifyZ);
	}
}
