/*
 * Mirrors this component's enabled state onto the referenced object, showing it on enable and
 * hiding it on disable.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ZoneBorder : MonoBehaviour
{
	[SerializeField, HideInInspector]
	Transform	trans;
	
	void OnEnable()
	{
		trans.gameObject.SetActive(true);
	}
	
	void OnDisable()
	{
		trans.gameObject.SetActive(false);
	}
}
