/*
 * Shows the owning area's price count in a text label, also in edit mode. Set rebinds the area and
 * refreshes the label.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ZoneTag : MonoBehaviour 
{
	[SerializeField] Area owner;
	[SerializeField] Text price;
	
	public Vector2 Position = new Vector2(.5f, .5f);

	void Start()
	{
		Apply();
	}
	
	public void Set(Area _area)
	{
		owner = _area;
		Apply();
	}

	void Apply()
	{
		// Skips when no label is assigned; an owner must be set whenever a label exists.
		if(price != null)
			price.text = owner.Price.Count.ToString();
	}
}
