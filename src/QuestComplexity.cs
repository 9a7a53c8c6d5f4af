/// <summary> How a quest was made: drawn at random from a generator, or one of its premade quests. </summary>
public enum QuestComplexity
{
	Generated,
	Premade
}
