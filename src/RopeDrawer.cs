/*
 * Each frame, including in the editor, turns this object toward Target and sets its local Z scale
 * to the distance between them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RopeDrawer : MonoBehaviour
{ 
	public Transform Target;

	void Update ()
	{   
		if (Target == null)
			return;
        
		transform.LookAt(Target);

		var delta = transform.position - Target.transform.position;
        
		transform.localScale = transform.localScale.SetZ(delta.magnitude);
	}
}
