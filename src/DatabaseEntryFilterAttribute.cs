/*
 * Field attribute carrying an optional category name; the parameterless constructor leaves
 * Category null.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class DatabaseEntryFilterAttribute : PropertyAttribute
{
	public string Category;
    
	public DatabaseEntryFilterAttribute ()
	{
		Category = null;
	} 
    
	public DatabaseEntryFilterAttribute (string _categoryName)
	{
		Category = _categoryName;
	}
}
