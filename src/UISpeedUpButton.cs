/*
 * Tracks the enabled speed-up button as Current and, through it, the entities targeted by its open
 * parent windows, so other code can ask whether given entities or components are targeted.
 * Enabling a button sets Current and raises OnShow, and disabling it clears Current and raises
 * OnHide.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using JetBrains.Annotations;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISpeedUpButton : MonoBehaviour
{
	private static readonly EntityBase[] nullList = new EntityBase[0];
	public static Action OnShow, OnHide;

	public WindowBase[] TargetWindows;

	public static UISpeedUpButton Current { get; private set; }

	/// <summary>
	/// Scans from the last window to the first; the first open window that implements
	/// ITargetedWindow and returns a non-empty list decides, otherwise the shared empty array comes
	/// back.
	/// </summary>
	[NotNull]
	public EntityBase[] GetTargets()
	{
		for (var i = TargetWindows.Length - 1; i >= 0; i--)
		{
			if (!TargetWindows[i].IsOpened)
				continue;
			var selectable = TargetWindows[i] as ITargetedWindow;
			if (selectable == null) continue;
			var targets = selectable.GetTargets();
			if (targets != null && targets.Length > 0)
				return targets;
		}

		return nullList;
	}

	/// <summary>
	/// False when no button is enabled, otherwise true as soon as any given entity is among the
	/// current targets.
	/// </summary>
	public static bool GotTarget(params EntityBase[] _list)
	{
		if (Current == null) return false;
		var targets = Current.GetTargets();
		for (var i = _list.Length - 1; i >= 0; i--)
		{
			if (targets.Contains(_list[i]))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Same check, matching each component by its Entity.
	/// </summary>
	public static bool GotTarget(params iComponentData[] _list)
	{
		if (Current == null) return false;
		var targets = Current.GetTargets();
		for (var i = _list.Length - 1; i >= 0; i--)
		{
			if (targets.Contains(_list[i].Entity))
				return true;
		}

		return false;
	}

	/// <summary>
	/// The editor fills TargetWindows (OnValidate); a button built without it finds them on waking.
	/// </summary>
	private void Awake()
	{
		if (TargetWindows == null || TargetWindows.Length == 0)
			OnValidate();
	}

	/// <summary>
	/// The shown button is the current one and raises OnShow.
	/// </summary>
	private void OnEnable()
	{
		Current = this;
		OnShow.Execute();
	}

	private void OnValidate()
	{
		TargetWindows = GetComponentsInParent<WindowBase>(true);
	}

	private void OnDisable()
	{
		Current = null;
		OnHide.Execute();
	}
}
