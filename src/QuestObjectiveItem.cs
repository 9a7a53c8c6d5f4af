using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A step of a quest in the quest window: its text, its progress (or a done mark), and a hint button
/// that closes the window and points the player to where the step is done.
/// </summary>
public class QuestObjectiveItem : GUIItem
{
	[SerializeField] private Text text;
	[SerializeField] private Text progress;
	[SerializeField] private Image icon;
	[SerializeField] private GameObject done;
	[SerializeField] private Button hintButton;

	public void Init(QuestActions.Objective _objective, Action _onHint)
	{
		text.text = _objective.Text;
		progress.text = _objective.Progress + "/" + _objective.Max;
		if (_objective.Icon != null)
			icon.sprite = _objective.Icon;
		done.SetActive(_objective.IsComplete);
		hintButton.gameObject.SetActive(!_objective.IsComplete && _objective.Logic != null);
		hintButton.onClick.RemoveAllListeners();
		hintButton.onClick.AddListener(() =>
		{
			_onHint();
			_objective.Logic.Show();
		});
	}
}
