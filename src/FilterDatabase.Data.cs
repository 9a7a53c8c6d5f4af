/*
 * Data for filtering by a database entry: the global part holds a database and reports its runtime
 * type, or null when unset. The local part keeps a list whose first element is the selected entry,
 * null when empty, and Init empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FilterDatabaseGlobalData : FilterGlobalData
{
    public Database Database;

    public Type GetDatabaseType()
    {
        return Database != null ? Database.GetType() : null;
    }
}

public class FilterDatabaseLocalData : FilterLocalData
{
    public List<DatabaseEntry> entries = new List<DatabaseEntry>();

    public DatabaseEntry Entry
    {
        get
        {
            return entries.Count > 0 ? entries[0] : null;
        }
    }

    public void Init(Database _db)
    {
        entries.Clear();
    }
}
