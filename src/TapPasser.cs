/*
 * Forwards taps to a target IClickable; in the editor, OnValidate replaces a non-clickable Target
 * with a clickable component on its GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TapPasser : MonoBehaviour, IClickable
{
    public MonoBehaviour Target;

	void OnValidate()
	{
		if (Target == null || Target is IClickable)
		{
			return;
		}
		else
		{
			IClickable target = Target.gameObject.GetComponent<IClickable>();
			if (target != null)
				Target = target as MonoBehaviour;
		}
	}

    public void OnTap()
    {
        if (Target != null)
        {
            ((IClickable)Target).OnTap();
        }
    }
}
