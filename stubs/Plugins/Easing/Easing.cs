// Stand-in for the Penner-style easing helper class `Easing` (global namespace) that src's sliders, vehicles, helicopter and
// tutorial hand animations use: each function eases from `start` to `end` as `value` goes from 0 to 1.
using UnityEngine;

public static class Easing
{
	public delegate float EaseFunction(float start, float end, float value);

	public static float linear(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value);
	}

	public static float easeInOutQuad(float start, float end, float value)
	{
		end -= start;
		value *= 2f;
		if (value < 1f) return end * 0.5f * value * value + start;
		value -= 1f;
		return -end * 0.5f * (value * (value - 2f) - 1f) + start;
	}

	public static float easeInOutCubic(float start, float end, float value)
	{
		end -= start;
		value *= 2f;
		if (value < 1f) return end * 0.5f * value * value * value + start;
		value -= 2f;
		return end * 0.5f * (value * value * value + 2f) + start;
	}

	public static float easeInOutSine(float start, float end, float value)
	{
		end -= start;
		return -end * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1f) + start;
	}

	public static float easeInOutCirc(float start, float end, float value)
	{
		end -= start;
		value *= 2f;
		if (value < 1f) return -end * 0.5f * (Mathf.Sqrt(1f - value * value) - 1f) + start;
		value -= 2f;
		return end * 0.5f * (Mathf.Sqrt(1f - value * value) + 1f) + start;
	}

	// Overshoots a little past both ends (the usual overshoot amount 1.70158, scaled by 1.525 for in-out).
	public static float easeInOutBack(float start, float end, float value)
	{
		const float s = 1.70158f * 1.525f;
		end -= start;
		value *= 2f;
		if (value < 1f) return end * 0.5f * (value * value * ((s + 1f) * value - s)) + start;
		value -= 2f;
		return end * 0.5f * (value * value * ((s + 1f) * value + s) + 2f) + start;
	}
}
