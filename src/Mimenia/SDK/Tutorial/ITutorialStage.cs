namespace Mimenia.SDK.Tutorial {
	/// <summary> A step of a tutorial: what a controller's GetStages lists. </summary>
	public interface ITutorialStage {
	}
}
