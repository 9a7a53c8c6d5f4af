using Mimenia.SDK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A counter of the main interface: its label shows the current player's population against the
/// limit, and pulses (grows, then shrinks back when its colour tween ends) when the population
/// changes. FinalPulse plays a longer pulse, as a badge that asks to be looked at.
/// </summary>
public class ResourceIndicator : MonoBehaviour
{
	[SerializeField] protected Text label;
	[SerializeField] private float pulseTime = 0.2f;
	[SerializeField] private float pulseScale = 1.2f;

	private int shown = -1;

	private void OnEnable()
	{
		Population.OnValuesGlobalChanged += OnPopulationChanged;
		if (Player.Current != null && Player.Current.Population != null)
			OnPopulationChanged(Player.Current.Population);
	}

	private void OnDisable()
	{
		Population.OnValuesGlobalChanged -= OnPopulationChanged;
	}

	private void OnPopulationChanged(Population _population)
	{
		if (_population.Player == null || !_population.Player.IsCurrent())
			return;
		int old = shown;
		shown = _population.Value;
		SetValue(shown);
		if (old >= 0 && old != shown)
			Pulse();
	}

	/// <summary>
	/// Shows the population, e.g. "20/100".
	/// </summary>
	protected virtual void SetValue(int _value)
	{
		label.text = _value + "/" + Player.Current.Population.Limit;
	}

	public virtual void Pulse()
	{
		Pulse(pulseTime, pulseScale);
	}

	/// <summary>
	/// The label ends its pulse: it shrinks back.
	/// </summary>
	public virtual void ColorTweenerOnFinished()
	{
		TweenScale.Begin(label.gameObject, pulseTime, Vector3.one);
	}

	public virtual void FinalPulse()
	{
		FinalPulse(pulseTime * 2f);
	}

	/// <summary>
	/// A pulse of _time seconds, larger than the usual one.
	/// </summary>
	public void FinalPulse(float _time)
	{
		Pulse(_time, pulseScale * 1.25f);
	}

	private void Pulse(float _time, float _scale)
	{
		TweenScale.Begin(label.gameObject, _time, Vector3.one * _scale);
		// The colour stays as it is set while the label grows; the end of this tween ends the pulse.
		var color = TweenColor.Begin(label.gameObject, _time, label.color);
		color.onFinished.Clear();
		color.onFinished.Add(new EventDelegate(ColorTweenerOnFinished));
	}
}
