// Stand-in for the NGUI tween family (UITweener, TweenScale, TweenColor, TweenAlpha, EventDelegate; global namespace) that src
// uses and that src's TweenScaleDisney/TweenScaleMulti (MyProject.cs) derive from. A tween moves its factor from 0 to 1 (or
// back) over `duration` seconds after `delay`, driven by the frame loop through Update, and calls onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mDuration;
	float mAmountPerDelta = 1000f;
	float mFactor;

	// How far the factor moves per second; its sign is the play direction.
	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	protected void Update()
	{
		// This stub always uses scaled game time. NGUI's UITweener has an ignoreTimeScale flag, on
		// by default, that makes it advance on real time, so tweens in this stub stop while
		// Time.timeScale is 0 where NGUI's would keep running.
		float delta = Time.deltaTime;
		float time = Time.time;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);

		// The eased value goes straight to OnUpdate here. NGUI also passes it through the tween's
		// animationCurve, which this stub does not have.
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				val = 1f - Bounce(1f - val);
				break;
			case Method.BounceOut:
				val = Bounce(val);
				break;
		}
		OnUpdate(val, isFinished);
	}

	// A ball dropped from height 1 that bounces three times, landing at 1.
	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public void Execute() { if (mCallback != null) mCallback(); }

	// Runs a copy of the list, so a callback may clear or refill it.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null) del.Execute();
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value { get { return TweenTarget.GetColor(gameObject); } set { TweenTarget.SetColor(gameObject, value); } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { return TweenTarget.GetColor(gameObject).a; }
		set { Color c = TweenTarget.GetColor(gameObject); c.a = value; TweenTarget.SetColor(gameObject, c); }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}

// What a colour or alpha tween tints: the UI graphic on its object, else its sprite renderer.
static class TweenTarget
{
	/// <summary>
	/// NGUI's TweenColor tints an NGUI widget, a Light, a renderer's material or a SpriteRenderer.
	/// This stub tints only a uGUI Graphic or a SpriteRenderer, and when the object has neither it
	/// reads white and writes nothing.
	/// </summary>
	public static Color GetColor(GameObject go)
	{
		var graphic = go.GetComponent<UnityEngine.UI.Graphic>();
		if (graphic != null) return graphic.color;
		var sprite = go.GetComponent<SpriteRenderer>();
		return sprite != null ? sprite.color : Color.white;
	}

	public static void SetColor(GameObject go, Color color)
	{
		var graphic = go.GetComponent<UnityEngine.UI.Graphic>();
		if (graphic != null) { graphic.color = color; return; }
		var sprite = go.GetComponent<SpriteRenderer>();
		if (sprite != null) sprite.color = color;
	}
}
