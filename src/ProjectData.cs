/*
 * Holds a sample component that prints a unit name by id, a serializable list of stats for a unit
 * level, and a unit database indexed by id.
 */
using UnityEngine;
using Pathfinding.Util;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class IdPropertyExample : MonoBehaviour
{
    [IdAttribute(typeof(UnitDatabase))]
    public int id;
    void Start()
    {
        print(DataManager.units[id].name);
    }
}

[System.Serializable]
public class UnitLevelData {
    public List<Stat> stats = new List<Stat> ();
}

public class UnitDatabase : Database
{
    /// <summary>
    /// Performs a linear search over entries and returns null when no entry has the id or the match
    /// is not UnitData.
    /// </summary>
    public  UnitData this[int id] { get => entries.Find(e => e.id == id) as UnitData;}
    public static UnitDatabase instance
    {
        get => DataManager.units;
    }
    public override string GetCategory(byte _index)
    {
        return "Main";
    }
}
