/*
 * Holds a tutorial stage together with a transform and sibling index, also in edit mode.
 */
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
	[ExecuteInEditMode]
	public class TutorialStageView : MonoBehaviour
	{
		[System.NonSerialized]
		public bool	IsDestroyed;

		public TutorialStage
			Target;

		public Transform
			Transform;

		public int
			SiblingIndex;
	}
}
