/// <summary>
/// The quest generators (TaskData).
/// </summary>
public class TaskDatabase : Database
{
    public static TaskDatabase instance => DataManager.tasks;

    public new TaskData this[int id] => base[id] as TaskData;

    public override string GetCategory(byte _index)
    {
        return "Main";
    }
}
