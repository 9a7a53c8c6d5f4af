/// <summary> State of a task of a car, train or festival quest; a new task is active. </summary>
public enum OtherQuestState
{
	active,
	done,
	sbLoad
}
