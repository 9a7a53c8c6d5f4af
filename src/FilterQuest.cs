/*
 * Filters on a field of task database entries, with helpers that turn the task database's entry
 * list into parallel arrays.
 */
using UnityEngine;

public class FilterQuest : FilterSerialized<TaskData, FilterQuestLocalData>
{
    public override string GetFilterName()
    {
        return "By MainGenerator Field";
    }

    public override string GetFilterDescription()
    {
        return "Allows to filter by any field of MainGenerator database entry";
    }


    /// <summary>
    /// Index i holds entry i cast to TaskData; an entry of another type makes the cast throw.
    /// </summary>
    protected TaskData[] GetInstances()
    {
        TaskData[] instances = new TaskData[TaskDatabase.instance.entries.Count];

        for (int i = TaskDatabase.instance.entries.Count - 1; i >= 0; i--)
        {
            instances[i] = (TaskData)TaskDatabase.instance.entries[i];
        }

        return instances;
    }

    /// <summary>
    /// Index i holds entry i's name and icon texture, so it lines up with GetInstances if the list
    /// is unchanged between calls.
    /// </summary>
    protected GUIContent[] GetContent()
    {
        GUIContent[] contents = new GUIContent[TaskDatabase.instance.entries.Count];

        for (int i = TaskDatabase.instance.entries.Count - 1; i >= 0; i--)
        {
            DatabaseEntry entry = TaskDatabase.instance.entries[i];

            contents[i] = new GUIContent(entry.name, entry.icon.texture);
        }

        return contents;
    }
}

public class FilterQuestLocalData : FilterSerializedLocalData<TaskData>
{
}
