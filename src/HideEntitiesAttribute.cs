/*
 * Marker attribute for classes: it is inherited by subclasses and allowed at most once per class.
 */
using System;

[AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = true)] 
public class HideEntitiesAttribute : Attribute
{
	
}
