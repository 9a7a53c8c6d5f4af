namespace Mimenia.SDK.Tutorial {
	/// <summary> A stage that waits for something in the game and completes when it happens. </summary>
	public abstract class TutorialCondition : TutorialStage {
		/// <summary> A condition waits for one step of the player. </summary>
		public override int GetCost() {
			return 1;
		}
	}
}
