// Stand-in for the Spine runtime (spine-unity, in the old global-namespace layout that src expects): SkeletonDataAsset holds the
// skeleton's animations, SkeletonAnimation plays them on track 0 through Spine.AnimationState, advanced each frame in Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
	public List<Spine.Animation> animations = new List<Spine.Animation>();

	public Spine.Animation FindAnimation(string animationName)
	{
		return animations.Find(a => a.Name == animationName);
	}
}

public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public bool loop;
	public Spine.AnimationState state;

	[SerializeField]
	string _animationName;

	// Setting a new name starts that animation on track 0; with no skeleton data only the name is kept.
	public string AnimationName
	{
		get
		{
			Spine.TrackEntry entry = state == null ? null : state.GetCurrent(0);
			return entry == null ? null : entry.Animation.Name;
		}
		set
		{
			if (value == _animationName && state != null && state.GetCurrent(0) != null) return;
			_animationName = value;
			if (state == null) return;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
			else state.SetAnimation(0, value, loop);
		}
	}

	void Awake() { Reset(); }

	// Rebuilds the animation state from skeletonDataAsset and restarts the current animation name.
	public void Reset()
	{
		state = skeletonDataAsset == null ? null : new Spine.AnimationState(skeletonDataAsset);
		if (state != null && !string.IsNullOrEmpty(_animationName))
			state.SetAnimation(0, _animationName, loop);
	}

	void Update()
	{
		if (state != null) state.Update(Time.deltaTime);
	}
}

namespace Spine
{
	[Serializable]
	public class Animation
	{
		public string name;
		public float duration;

		public string Name { get { return name; } }
		public float Duration { get { return duration; } }
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public float Time { get; internal set; }
		public float EndTime { get; internal set; }
	}

	public class AnimationState
	{
		readonly SkeletonDataAsset data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(SkeletonDataAsset data) { this.data = data; }

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName);
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry entry = new TrackEntry { Animation = animation, EndTime = animation.Duration };
			tracks[trackIndex] = entry;
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < tracks.Count) tracks[trackIndex] = null;
		}

		// Track time keeps growing; a looping animation repeats every EndTime seconds, a non-looping one holds its last pose.
		public void Update(float delta)
		{
			foreach (TrackEntry entry in tracks)
				if (entry != null) entry.Time += delta;
		}
	}
}
