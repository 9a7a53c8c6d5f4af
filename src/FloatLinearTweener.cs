using System;
using UnityEngine;

/// <summary>
/// Moves a float at a constant speed between two values: forward towards `to`, in reverse towards `from`,
/// reporting each new value and, on arrival, the direction that finished.
/// </summary>
public class FloatLinearTweener : MonoBehaviour
{
	public float value;
	public float from;
	public float to;
	/// <summary>
	/// True while playing (or last played) forward.
	/// </summary>
	public bool direction;

	private float speedForward;
	private float speedReverse;
	private Action<float> onUpdate;
	public Action<bool> onFinished;
	private bool playing;

	/// <summary>
	/// The speeds are in value units per second.
	/// </summary>
	public void Set(float _value, float _from, float _to, float _speedForward, float _speedReverse, Action<float> _onUpdate, Action<bool> _onFinished = null)
	{
		value = _value;
		from = _from;
		to = _to;
		speedForward = _speedForward;
		speedReverse = _speedReverse;
		onUpdate = _onUpdate;
		onFinished = _onFinished;
		playing = false;
	}

	/// <summary>
	/// Back to `from` without playing, reporting the value.
	/// </summary>
	public void ResetToBeginning()
	{
		value = from;
		direction = true;
		playing = false;
		onUpdate.Execute(value);
	}

	public void PlayForward()
	{
		direction = true;
		playing = true;
	}

	public void PlayReverse()
	{
		direction = false;
		playing = true;
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}

		float target = direction ? to : from;
		value = Mathf.MoveTowards(value, target, (direction ? speedForward : speedReverse) * Time.deltaTime);
		onUpdate.Execute(value);
		if (value == target)
		{
			playing = false;
			onFinished.Execute(direction);
		}
	}
}
