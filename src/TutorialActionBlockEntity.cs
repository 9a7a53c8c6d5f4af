/*
 * For each target's map-object data, sets, unsets or resets a clickability override keyed by the
 * root tutorial at priority 25. It records the touched data per root so that OnStop resets the
 * overrides when that root stops.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionBlockEntity : TutorialAction {
	public new const string Name = "Entities/Block";

	public enum Mode {
		Block,
		Unblock,
		Clear
	}

	public Mode BlockMode;

	protected override void Begin() {
		// Removing the handler before adding it keeps a single subscription when several of these
		// actions run under one root.
		Root.OnStopEvent -= OnStop;
		Root.OnStopEvent += OnStop;
		var list = Maps.GetOrNew(Root);
		foreach (var target in Owner.Targets) {
			var mapData = target != null ? target.GetData<ComponentMapObjectData>() : null;
			if (mapData == null) {
				continue;
			}
			list.Add(mapData);
			switch (BlockMode) {
			case Mode.Block:
				mapData.IsClickableSet((UnityEngine.Object)Root, false, 25);
				break;
			case Mode.Unblock:
				mapData.IsClickableSet((UnityEngine.Object)Root, true, 25);
				break;
			case Mode.Clear:
				mapData.IsClickableReset((UnityEngine.Object)Root);
				break;
			}
		}
		Complete();
	}

	private static void OnStop(ITutorialStageController _tutorialStageController) {
		_tutorialStageController.OnStopEvent -= OnStop;
		var list = Maps.GetOrDefault(_tutorialStageController);
		if (list != null) {
			foreach (var mapObjectData in list) {
				mapObjectData.IsClickableReset((UnityEngine.Object)_tutorialStageController);
			}
			Maps.Remove(_tutorialStageController);
		}
	}
	
	/// <summary>
	/// Static and shared by every instance: it holds one list per root controller, and OnStop
	/// removes that root's entry.
	/// </summary>
	private static Dictionary<ITutorialStageController, List<ComponentMapObjectData>> Maps = new Dictionary<ITutorialStageController, List<ComponentMapObjectData>>();
}
