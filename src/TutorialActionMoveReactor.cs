/// <summary>
/// An entity that stops moving while a tutorial move runs and goes on afterwards.
/// </summary>
public interface TutorialActionMoveReactor
{
	void TutorialMoveBegin();
	void TutorialMoveEnd();
}
