using UnityEngine;

[ExecuteInEditMode][RequireComponent(typeof(LineRenderer))]
public class TargetLineRenderer : MonoBehaviour
{
	public Transform Target;
    
	private LineRenderer rnd;

	void Awake ()
	{
		rnd = GetComponent<LineRenderer>();
		// World space lets transform positions be used directly. Point 0 is here and point 1 is
		// the target.
		rnd.useWorldSpace = true;
		rnd.positionCount = 2;
	}

	void OnValidate ()
	{
		// OnValidate can run before Awake in the editor, so the renderer is cached here.
		if (rnd == null)
			Awake();
	}

	void Update ()
	{
		if (Target == null || rnd == null)
			return;
        
		rnd.SetPosition(0, transform.position);
		rnd.SetPosition(1, Target.position);
	}
}
