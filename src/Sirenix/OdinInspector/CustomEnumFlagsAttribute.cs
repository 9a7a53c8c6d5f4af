/*
 * A PropertyAttribute for fields and properties that stores the Type passed to it, read-only, in
 * EnumType.
 */
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
	[AttributeUsage(
		AttributeTargets.Field |
		AttributeTargets.Property)
	]
	public class CustomEnumFlagsAttribute : PropertyAttribute
	{
		public readonly Type EnumType;

		public CustomEnumFlagsAttribute(Type _enumType)
		{
			EnumType = _enumType;
		}
	}
}
