using System;
using UnityEngine;

/// <summary>
/// Attribute for marking DatabaseEntry reference in EDITOR!!!! #SERIALIZE#
/// </summary>
public class IdAttribute : PropertyAttribute
{
	public Type type;

	/// <summary>
	/// The given Type is stored as is, and null is not rejected.
	/// </summary>
	public IdAttribute (Type type)
	{
		this.type = type;
	}
     
}
