using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

/// <summary> What runs stages one after another: a tutorial, or a branch inside one. </summary>
public interface ITutorialStageController {
	/// <summary> Entities the stages share (selected by one stage, used by the next). </summary>
	List<EntityBase> Targets { get; }
	List<GameObject> UITargets { get; }
	/// <summary> The outermost controller: the tutorial itself. </summary>
	ITutorialStageController Root { get; }
	TutorialStage currentStage { get; }
	/// <summary> A weak tutorial does not block saving. </summary>
	bool IsWeak { get; set; }

	event Action<ITutorialStageController> OnStartEvent;
	event Action<ITutorialStageController> OnStopEvent;

	/// <summary> Moves to the next stage when the current one is complete. </summary>
	void TryContinue();
	List<ITutorialStage> GetStages();
	/// <summary> Makes this controller the Owner of its stages, nested ones too. </summary>
	void RefreshLinks();
}
