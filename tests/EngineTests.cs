using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene per process, as Unity does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>The first commit's own scripts, run through the engine stand-in's frame loop.</summary>
	[Collection("Engine")]
	public class EngineTests
	{
		public EngineTests() { Engine.Reset(); }

		[Fact]
		public void SortingOrderFollowsTheAnimatedLayerThroughItsCoroutine()
		{
			var go = new GameObject("sprite", typeof(SpriteRenderer));
			go.GetComponent<SpriteRenderer>().sortingOrder = 3;
			var sorting = go.AddComponent<AnimatableSortingOrder>();
			Assert.Equal(3f, sorting.sortingLayer);

			sorting.sortingLayer = 7.6f;
			Engine.Step(0.05f);
			Assert.Equal(3, go.GetComponent<SpriteRenderer>().sortingOrder);
			Engine.Step(0.05f);
			Assert.Equal(7, go.GetComponent<SpriteRenderer>().sortingOrder);

			Object.Destroy(go);
			Engine.Step(0.05f);
			Assert.True(go == null);
		}
	}
}
