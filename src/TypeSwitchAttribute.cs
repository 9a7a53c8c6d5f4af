/*
 * Property attribute storing the array of Types passed to its constructor.
 */
using System;
using UnityEngine;

public class TypeSwitchAttribute : PropertyAttribute
{
	public Type[] types;

	public TypeSwitchAttribute (Type[] types)
	{
		this.types = types;
	}
}
