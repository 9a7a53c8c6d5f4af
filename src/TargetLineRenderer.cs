/*
 * Draws a two-point world-space line from this object to Target every frame, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode][RequireComponent(typeof(LineRenderer))]
public class TargetLineRenderer : MonoBehaviour
{
	public Transform Target;
    
	private LineRenderer line;

	void Awake ()
	{
		line = GetComponent<LineRenderer>();
		line.useWorldSpace = true;
		line.positionCount = 2;
	}

	void OnValidate ()
	{
		// OnValidate can run while line is still unset, so it performs the same setup as Awake.
		if (line == null)
			Awake();
	}

	void Update ()
	{
		if (Target == null || line == null)
			return;
        
		line.SetPosition(0, transform.position);
		line.SetPosition(1, Target.position);
	}
}
