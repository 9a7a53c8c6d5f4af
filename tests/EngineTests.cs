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

			// A sorter orders a group that lies below a child by its place relative to the sorter.
			new GameObject("camera", typeof(Camera)).tag = "MainCamera";
			var sorter = new GameObject("sorter").AddComponent<SortingGroupSorter>();
			var child = new GameObject("child").transform;
			child.SetParent(sorter.transform, false);
			child.localPosition = new Vector3(0f, 0f, 2f);
			var group = new GameObject("group", typeof(UnityEngine.Rendering.SortingGroup));
			group.transform.SetParent(child, false);
			group.transform.localPosition = new Vector3(0f, 0f, 1f);
			Engine.Step(0.05f);
			Engine.Step(0.6f);
			Assert.Equal(-3000, group.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder);
		}

		[Fact]
		public void AnAnimatorResetterKeepsTheParametersAndStateOverADisable()
		{
			var go = new GameObject("animated", typeof(Animator));
			var animator = go.GetComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController();
			animator.Play("Idle", 0, 0f);
			animator.SetBool("Open", false);
			go.AddComponent<AnimatorResetter>().Animator = animator;
			animator.Play("Walk", 0, 0f);
			animator.SetBool("Open", true);

			go.SetActive(false);
			go.SetActive(true);
			Assert.True(animator.GetBool(Animator.StringToHash("Open")));
			Assert.Equal(Animator.StringToHash("Walk"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		}
	}
}
