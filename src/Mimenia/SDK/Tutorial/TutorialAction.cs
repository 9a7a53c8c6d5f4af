namespace Mimenia.SDK.Tutorial {
	/// <summary> A stage that does something; it completes when its work is done (most at once). </summary>
	public abstract class TutorialAction : TutorialStage {
		/// <summary> An action asks nothing of the player, so it adds no steps. </summary>
		public override int GetCost() {
			return 0;
		}
	}
}
