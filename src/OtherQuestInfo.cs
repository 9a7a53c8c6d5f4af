using System.Collections.Generic;

/// <summary> A car, train or festival quest: the tasks (items to deliver, with their rewards) it is made of. </summary>
public class OtherQuestInfo
{
	public OtherQuestTask[] tasks = new OtherQuestTask[0];
}
