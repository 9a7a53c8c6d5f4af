using System;
using UnityEngine;

/// <summary>
/// Keep database settings here: tabs to load, entries display view
/// </summary>
[Serializable]
public class DatabaseSettings : ScriptableObject
{

	/// <summary>
	/// Always returns a new one-element array, and assignments are discarded.
	/// </summary>
	public string[] sheetTitles { 
		get {
			return new string[]{"Entities"};
		} 
		set {
		}
	}
		

}
