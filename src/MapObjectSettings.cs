/*
 * Copies its Draggable setting to the MapObject on the same GameObject at Start, then removes
 * itself.
 */
using UnityEngine;

public class MapObjectSettings : MonoBehaviour
{
	public bool Draggable = true;
	MapObject target;

	// Use this for initialization
	void Start ()
	{
		target = GetComponent<MapObject> ();
		if ( target == null )
		{
			Debug.LogError ( "MapObject not found. Too bad" );
			Destroy ( this );
			return;
		}

		target.Draggable = Draggable;

		Destroy ( this );
	}
}
