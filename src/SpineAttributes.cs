/*
 * Inspector property attributes; the abstract base adds data-field and prefix strings.
 */
using UnityEngine;

public abstract class SpineAttributeBase : PropertyAttribute {
	public string dataField = string.Empty;
	public string startsWith = string.Empty;
}

public class SpineAtlasRegion : PropertyAttribute {
}
